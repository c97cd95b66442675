// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Content: ContentManager, ContentTypeReader, ContentReader):
// not the real framework, written for this game's calls. A type with a ContentTypeReader in the loaded assemblies is read
// by that reader from the asset's data file in plain text (one value a line, vectors as "x y z", '#' starts a comment);
// art that has no file (textures, fonts, models, effects) loads as a blank placeholder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager : IDisposable
    {
        public string RootDirectory = "";
        Dictionary<string, object> loaded = new Dictionary<string, object>();

        /// <summary>
        /// The service provider is ignored in this stub, whereas XNA's ContentManager keeps it and
        /// gets the graphics device service from it to build graphics assets.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider) { }

        public T Load<T>(string assetName)
        {
            object asset;
            if (loaded.TryGetValue(assetName, out asset))
                return (T)asset;

            ContentTypeReader reader = ContentTypeReader.Find(typeof(T));
            if (reader != null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName).Replace('\\', Path.DirectorySeparatorChar);
                string file = FindDataFile(path);
                if (file == null)
                    throw new ContentLoadException("no data file for asset " + assetName + " (" + path + ")");
                using (ContentReader input = new ContentReader(File.ReadAllLines(file), assetName))
                    asset = reader.Read(input, null);
            }
            else if (typeof(T) == typeof(Texture2D))
                asset = new Texture2D(null, 256, 256);
            else if (typeof(T) == typeof(TextureCube))
                asset = new TextureCube { Width = 256, Height = 256 };
            else if (typeof(T) == typeof(SpriteFont))
                asset = new SpriteFont();
            else if (typeof(T) == typeof(Model))
                asset = Model.CreateUnitCube();
            else if (typeof(T) == typeof(Effect))
                asset = new Effect();
            else
                throw new ContentLoadException("no reader for " + typeof(T).Name + " (asset " + assetName + ")");

            loaded[assetName] = asset;
            return (T)asset;
        }

        static string FindDataFile(string path)
        {
            if (File.Exists(path))
                return path;
            string directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory))
                return null;
            string[] files = Directory.GetFiles(directory, Path.GetFileName(path) + ".*");
            return files.Length > 0 ? files[0] : null;
        }

        /// <summary>
        /// Unload here only empties the cache, whereas XNA's Unload also disposes every loaded
        /// asset that is IDisposable.
        /// </summary>
        public void Unload() { loaded.Clear(); }
        public void Dispose() { Unload(); }
    }

    public abstract class ContentTypeReader
    {
        protected internal abstract object Read(ContentReader input, object existingInstance);

        /// <summary>Finds the reader of a type among the loaded assemblies.</summary>
        internal static ContentTypeReader Find(Type targetType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type type in types)
                {
                    if (type == null || type.IsAbstract || !typeof(ContentTypeReader).IsAssignableFrom(type))
                        continue;
                    // A reader matches only when its generic argument is exactly the requested
                    // type, whereas XNA takes the reader named in the header of the compiled .xnb
                    // file.
                    for (Type t = type; t != null; t = t.BaseType)
                        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ContentTypeReader<>) && t.GetGenericArguments()[0] == targetType)
                            return (ContentTypeReader)Activator.CreateInstance(type);
                }
            }
            return null;
        }
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected internal override object Read(ContentReader input, object existingInstance)
        {
            return Read(input, existingInstance == null ? default(T) : (T)existingInstance);
        }

        protected abstract T Read(ContentReader input, T existingInstance);
    }

    /// <summary>Reads an asset's text data file: one value a line, in the reader's order; '#' starts a comment.</summary>
    public class ContentReader : IDisposable
    {
        public string AssetName;
        List<string> values = new List<string>();
        int next;

        public ContentReader(string[] lines, string assetName)
        {
            AssetName = assetName;
            foreach (string line in lines)
            {
                int comment = line.IndexOf('#');
                string value = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
                if (value.Length > 0)
                    values.Add(value);
            }
        }

        string Next()
        {
            if (next >= values.Count)
                throw new ContentLoadException(AssetName + ": the data ends before the reader does");
            return values[next++];
        }

        float[] NextFloats(int count)
        {
            string line = Next();
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != count)
                throw new ContentLoadException(AssetName + ": expected " + count + " numbers, read '" + line + "'");
            float[] result = new float[count];
            for (int i = 0; i < count; i++)
                result[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            return result;
        }

        public string ReadString() { return Next(); }
        public int ReadInt32() { return int.Parse(Next(), CultureInfo.InvariantCulture); }
        public double ReadDouble() { return double.Parse(Next(), CultureInfo.InvariantCulture); }

        /// <summary>
        /// Any text other than 1 or true reads as false, whereas XNA's ReadBoolean reads one byte
        /// from a binary stream.
        /// </summary>
        public bool ReadBoolean()
        {
            string value = Next();
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public Vector3 ReadVector3() { float[] f = NextFloats(3); return new Vector3(f[0], f[1], f[2]); }
        public Vector4 ReadVector4() { float[] f = NextFloats(4); return new Vector4(f[0], f[1], f[2], f[3]); }

        public void Dispose() { }
    }
}
