/*
 * Serializable description of a searchable project, with identity, location, ranking, media and
 * review fields. It can be narrowed into a ProjectInfo for opening the project.
 */
using System;
using UnityEngine;

#pragma warning disable
namespace GalvoVo
{
    [Serializable]
    public class SearchItem
    {
        public string projectId;
        public string projectName;
        public string projectDescription;
        public string trackableId;
        public string projectType;
        public string entitiColor;
        public double latitude;
        public double longitude;
        public string country;
        public string city;
        public string street;
        public int sponsorshipLevel;
        public string iconLink;
        public Sprite icon;
        public bool published;
        public int matchRating;
        public string scanImage;
        public string[] screenshots;
        public string[] triggers;
        public double distance;
        public long viewCount;
        public string creatorVersion;
        public string companyName;
        public string categoryName;
        public int avgRating;
        public ProjectReview[] reviews;
        public double rank;
        public int likeCount;
        public bool like;
        public string[] customImages;
        public string[] targetImages;

        /// <summary>
        /// Copies only identity, type, version, company, category, publish state and popularity
        /// fields; location, distance, images, icon, triggers, ratings and reviews stay on the
        /// SearchItem.
        /// </summary>
        public ProjectInfo ToProjectInfo()
        {
            return new ProjectInfo()
            {
                projectId = projectId,
                projectName = projectName,
                projectDescription = projectDescription,
                trackableId = trackableId,
                projectType = projectType,
                creatorVersion = creatorVersion,
                companyName = companyName,
                categoryName = categoryName,
                published = published,
                like = like,
                viewCount = viewCount,
                rank = rank,
                likeCount = likeCount
            };
        }
    } 

    /// <summary>
    /// One user review attached to a SearchItem, holding a title, a text and an integer rating.
    /// </summary>
    [Serializable]
    public class ProjectReview
	{
		public string title;
		public string description;
		public int rating;
	}
}
