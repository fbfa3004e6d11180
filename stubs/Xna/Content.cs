// Part of the stand-in for XNA 3.1: ContentManager. It reads plain files beside the program in
// place of compiled .xnb content: a texture is a .png (exact RGBA pixels), a font a .spritefont,
// an effect a .fx and a model an .obj whose `o` lines are its meshes. Fonts and effects only have
// to exist; nothing is drawn with them.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }

    public class ContentManager
    {
        private readonly Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        internal ContentManager()
        {
        }

        public string RootDirectory { get; set; }

        /// <summary>
        /// Loads `RootDirectory\assetName` once; later calls, from any thread, get the same object.
        /// </summary>
        public T Load<T>(string assetName)
        {
            lock (loadedAssets)
            {
                object asset;
                if (!loadedAssets.TryGetValue(assetName, out asset))
                {
                    asset = Read(typeof(T), assetName);
                    loadedAssets.Add(assetName, asset);
                }
                return (T)asset;
            }
        }

        private object Read(Type type, string assetName)
        {
            string extension = ".obj";
            if (type == typeof(Texture2D))
            {
                extension = ".png";
            }
            else if (type == typeof(SpriteFont))
            {
                extension = ".spritefont";
            }
            else if (type == typeof(Effect))
            {
                extension = ".fx";
            }
            string fileName = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName.Replace('\\', Path.DirectorySeparatorChar)) + extension;
            if (!File.Exists(fileName))
            {
                throw new ContentLoadException("File not found: " + fileName);
            }

            if (type == typeof(Texture2D))
            {
                ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(fileName), ColorComponents.RedGreenBlueAlpha);
                return new Texture2D(image.Width, image.Height, image.Data, assetName);
            }
            if (type == typeof(SpriteFont))
            {
                return new SpriteFont();
            }
            if (type == typeof(Effect))
            {
                return new Effect();
            }
            int meshCount = 0;
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line.StartsWith("o "))
                {
                    meshCount++;
                }
            }
            return new Model(meshCount);
        }
    }
}
