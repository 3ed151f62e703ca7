/*
 * Checks the localisation database's lookups and a label that follows it. Create resets the engine
 * and shared state, points the data folder at a fresh temporary folder, and writes the shipped
 * table or a given JSON table to Localisation.json in streaming assets before adding the database
 * component.
 */
using System;
using System.IO;
using Creator.Localisation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The editor's texts: the record of the language's table, else of the English one, else the caller's own English text.
    public class LocalisationDatabaseTests
    {
        // The database on the shipped table, or on the given one.
        internal static LocalisationDatabase Create(string table = null)
        {
            Engine.Reset();
            StaticState.Reset();
            // A new GUID on each call keeps each database's data folder apart from any earlier
            // one.
            Engine.DataFolder = Path.Combine(Path.GetTempPath(), "creator-" + Guid.NewGuid());
            string path = Path.Combine(Application.streamingAssetsPath, "Localisation.json");
            if (table == null)
                File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Localisation.json"), path);
            else
                File.WriteAllText(path, table);
            return new GameObject("Localisation").AddComponent<LocalisationDatabase>();
        }

        [Fact]
        public void RecordFromTheTableElseTheFallback()
        {
            var database = Create();

            Assert.Equal("Error", database.Get(Localisation.ERROR));
            Assert.Equal("Are you sure you want to delete this scene?", database.Get(Localisation.CONFIRM_SCENE_DELETION, "unused"));
            Assert.Equal("Only in the code", database.Get(7, "Only in the code"));
            // A third argument of 1 gives the same results as the two-argument calls, both for a
            // found record and for a fallback.
            Assert.Equal("Error", database.Get(Localisation.ERROR, "unused", 1));
            Assert.Equal("Only in the code", database.Get(7, "Only in the code", 1));
        }

        [Fact]
        public void LocalisedTextShowsItsRecordAndFollowsTheLanguage()
        {
            var database = Create("[{\"language\":\"English\",\"texts\":{\"419\":\"Top\"}},{\"language\":\"Deutsch\",\"texts\":{\"419\":\"Oben\"}}]");
            var label = new GameObject("Label", typeof(Text)).AddComponent<LocalisedText>();
            label.GetComponent<Text>().text = "Select";

            label.recordIndex = 419;
            Assert.Equal("Top", label.GetComponent<Text>().text);

            int changes = 0;
            database.onLanguageChanged += () => changes++;
            // Index 1 picks the table's second entry, Deutsch; the event fires once and the
            // enabled label switches to Oben.
            database.language = 1;
            Assert.Equal(1, changes);
            Assert.Equal("Oben", label.GetComponent<Text>().text);

            // Once disabled, the label stops following: back on index 0 (English) it still shows
            // Oben.
            label.enabled = false;
            database.language = 0;
            Assert.Equal("Oben", label.GetComponent<Text>().text);
        }
    }
}
