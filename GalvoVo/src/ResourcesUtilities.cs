/*
 * Loads shared materials, shaders and meshes into static fields when LoadResources is called, so
 * every field is null until that call. Materials and meshes come from paths under a Resources
 * folder, and shaders are found by name. An asset that cannot be found leaves its field null.
 */
using UnityEngine;

namespace GalvoVo
{
    public static class ResourcesUtilities
    {
        /// <summary>
        /// Global and mutable; every field is reassigned each time LoadResources runs.
        /// </summary>
        public static Material transparentMovieMaterial;

        public static Material basicFadeMaterial;
        public static Material basicUnlitTexture;
        public static Material basicVideoMaterial;
        public static Material basicMaterial;
        public static Material cursorMaterial;
        public static Material vertexColorsMaterial;
        public static Material alphaBlendedMaterial;
        public static Material pointMaterial;
        public static Shader transparentMovieShader;
        public static Shader unlitTextureShader;
        public static Shader unlitTransparentShader;
        public static Mesh sphereMesh;
        public static Mesh cubeMesh;
        public static Mesh pointMesh;

        public static void LoadResources()
        {
            // The `as Material` cast yields null instead of throwing when the asset is missing.
            transparentMovieMaterial = Resources.Load("Materials/BasicMovieMaterialSplitAlpha", typeof(Material)) as Material;
            basicFadeMaterial = Resources.Load("Materials/BasicFadeMaterial", typeof(Material)) as Material;
            basicUnlitTexture = Resources.Load("Materials/BasicUnlitTexture", typeof(Material)) as Material;
            basicVideoMaterial = Resources.Load("Materials/BasicVideoMaterial", typeof(Material)) as Material;
            basicMaterial = Resources.Load("Materials/BasicMaterial", typeof(Material)) as Material;
            cursorMaterial = Resources.Load("Materials/CursorMaterial", typeof(Material)) as Material;
            vertexColorsMaterial = Resources.Load("Materials/VertexColors", typeof(Material)) as Material;
            alphaBlendedMaterial = Resources.Load("Materials/AlphaBlended", typeof(Material)) as Material;
            pointMaterial = Resources.Load("Materials/point", typeof(Material)) as Material;

            // Android gets the Android variant of the split-alpha movie shader; every other
            // platform, including the editor, gets the iOS variant.
            if (Application.platform == RuntimePlatform.Android)
            {
                transparentMovieShader = Shader.Find("ZenneTra/RGB Split Alpha Entiti Android");
            }
            else
            {
                transparentMovieShader = Shader.Find("ZenneTra/RGB Split Alpha Entiti iOS");
            }
            // Shader.Find only finds shaders that are included in the build, and otherwise returns
            // null.
            unlitTextureShader = Shader.Find("Unlit/Texture");
            unlitTransparentShader = Shader.Find("Unlit/Transparent");
            sphereMesh = (Mesh)Resources.Load("Meshes/Sphere", typeof(Mesh));
            cubeMesh = (Mesh)Resources.Load("Meshes/Cube", typeof(Mesh));
            pointMesh = (Mesh)Resources.Load("Meshes/Point", typeof(Mesh));
        }
    }
}
