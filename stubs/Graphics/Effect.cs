// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics.Effect and its parameters and techniques):
// not the real framework, written for this game's calls. An effect has no shader: it answers every parameter,
// semantic and technique it is asked for; setting a parameter's value changes nothing.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectParameter
    {
        public string Name;
        public string Semantic;

        public void SetValue(bool value) { }
        public void SetValue(int value) { }
        public void SetValue(float value) { }
        public void SetValue(float[] value) { }
        public void SetValue(Vector2 value) { }
        public void SetValue(Vector3 value) { }
        public void SetValue(Vector3[] value) { }
        public void SetValue(Vector4 value) { }
        public void SetValue(Matrix value) { }
        public void SetValue(Texture value) { }
    }

    public class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        List<EffectParameter> parameters = new List<EffectParameter>();

        /// <summary>
        /// An unknown name creates and keeps a new parameter with an empty semantic, where XNA
        /// returns null. GetParameterBySemantic and the technique name indexer do the same, so here
        /// a misspelt name never comes back as null.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                foreach (EffectParameter parameter in parameters)
                    if (parameter.Name == name)
                        return parameter;
                EffectParameter created = new EffectParameter { Name = name, Semantic = "" };
                parameters.Add(created);
                return created;
            }
        }

        public EffectParameter GetParameterBySemantic(string semantic)
        {
            foreach (EffectParameter parameter in parameters)
                if (parameter.Semantic == semantic)
                    return parameter;
            EffectParameter created = new EffectParameter { Name = semantic, Semantic = semantic };
            parameters.Add(created);
            return created;
        }

        public IEnumerator<EffectParameter> GetEnumerator() { return parameters.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectPassCollection
    {
        EffectPass pass = new EffectPass();
        public EffectPass this[int index] { get { return pass; } }
    }

    public class EffectTechnique
    {
        public string Name;
        public EffectPassCollection Passes = new EffectPassCollection();
    }

    public class EffectTechniqueCollection
    {
        List<EffectTechnique> techniques = new List<EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get
            {
                foreach (EffectTechnique technique in techniques)
                    if (technique.Name == name)
                        return technique;
                EffectTechnique created = new EffectTechnique { Name = name };
                techniques.Add(created);
                return created;
            }
        }

        public EffectTechnique this[int index]
        {
            get { return index < techniques.Count ? techniques[index] : this["Default"]; }
        }
    }

    public class Effect
    {
        public EffectParameterCollection Parameters = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques = new EffectTechniqueCollection();
        public EffectTechnique CurrentTechnique;

        public Effect()
        {
            CurrentTechnique = Techniques[0];
        }

        public void Begin() { }
        public void End() { }
    }
}
