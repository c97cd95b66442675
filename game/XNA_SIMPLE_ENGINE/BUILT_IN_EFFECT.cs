/*
 * Loads the built-in shader effect through the content pipeline and keeps its base technique and
 * its parameter handles, so that drawing code can set world, view, projection, camera and texture
 * values without looking them up on every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace XNA_SIMPLE_ENGINE
{
    public class BUILT_IN_EFFECT
    {
        //builtInEffect effect
        public Effect effect;

        //Effect techniques
        public EffectTechnique baseTechnique;

        //ALWAYS REQUIRED PARAMETERS  //
        public EffectParameter world;
        public EffectParameter cameraPosition;
        public EffectParameter view;
        public EffectParameter worldIT;
        public EffectParameter projection;
        public EffectParameter worldViewProjection;
        public EffectParameter dynamicShadowmap;
        public EffectParameter diffuseTexture;

        // STANDARD SHADER PARAMETER INITIALIZATION
        public BUILT_IN_EFFECT(ref ContentManager content, string effectsDir)
        {
            // The asset path is effectsDir joined with a backslash, so a trailing separator in
            // effectsDir gives a doubled one; most handles are then found by their HLSL semantic,
            // and the diffuse texture by its parameter name diffuseMap.
            effect = content.Load<Effect>(effectsDir + @"\builtInEffect");

            baseTechnique = effect.Techniques["BaseMaterial"];

            world = effect.Parameters.GetParameterBySemantic("WORLD");
            cameraPosition = effect.Parameters.GetParameterBySemantic("CAMERA_POSITION");
            view = effect.Parameters.GetParameterBySemantic("VIEW");
            worldIT = effect.Parameters.GetParameterBySemantic("WORLD_IT");
            projection = effect.Parameters.GetParameterBySemantic("PROJECTION");
            worldViewProjection = effect.Parameters.GetParameterBySemantic("WORLD_VIEW_PROJECTION");
            diffuseTexture = effect.Parameters["diffuseMap"];
        }
    }
}
