/*
 * Draws a full-screen quad for post-processing passes through an XNA effect. The constructor loads
 * the postProcess effect and caches its techniques and parameters. It sets a texel size for
 * quarter-resolution targets and a distortion scale, creates render targets at full and quarter
 * viewport size, and builds four clip-space vertices with six indices. Callers pick a technique or
 * pass their own effect, set textures on the exposed parameters, then call a Draw overload, which
 * renders only pass 0 as two triangles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNA_SIMPLE_ENGINE
{
    public class SCREEN_ALIGNED_QUAD
    {
		#region Fields
		/// <summary>
		/// Four corners in clip space (-1 to 1); texture v is flipped so the top edge of the screen
		/// samples v = 0.
		/// </summary>
		public VertexPositionTexture[] vertices;
		public VertexBuffer vertexBuffer;
		public VertexDeclaration vertexDeclaration;
		/// <summary>
		/// Six indices forming two triangles that share vertices 0 and 1, the top-left to
		/// bottom-right diagonal.
		/// </summary>
		public short[] indices;

		
		public RenderTarget2D normals;
		public RenderTarget2D depthBufferImage;
		public RenderTarget2D frame;		
		public RenderTarget2D downsampledFrame;
		public RenderTarget2D frameToBlur;

		public Effect effect;
		
		public EffectTechnique DefaultTechnique;
		public EffectTechnique HorizontalBlur;
		public EffectTechnique VerticalBlur;
		public EffectTechnique hdrExtractionTechnique;

		private EffectTechnique ExtractHDR;
		private EffectTechnique ExtractFakeHDR;
		
		public EffectParameter frameParameter;
		public EffectParameter weightsParameter;
		public EffectParameter offsetsParameter;
		public EffectParameter downsampledFrameParameter;
		public EffectParameter texelSizeParameter;
		public EffectParameter blurredColorFactor;
		public EffectParameter distortionMapParameter;
		public EffectParameter frameToDistortParameter;
		public EffectParameter distortionScaleParameter;
		public EffectParameter additiveFrameParameter;

		public EffectParameter primaryColorParameter;
		public EffectParameter secondaryColorParameter;

		/// <summary>
		/// Size of one texel, in texture coordinates, of the quarter-resolution targets.
		/// </summary>
		public Vector2 texelSize;

        #endregion

		#region Constructors and Set/Get Methods
		public SCREEN_ALIGNED_QUAD(ref GraphicsDeviceManager graphics, ref ContentManager content)
		{
			effect = content.Load<Effect>("Content\\EFFECTS\\postProcess");
			
			DefaultTechnique = effect.Techniques["Default"];
			ExtractHDR = effect.Techniques["ExtractHDR"];
			ExtractFakeHDR = effect.Techniques["ExtractFakeHDR"];
			HorizontalBlur = effect.Techniques["HorizontalBlur"];
			VerticalBlur = effect.Techniques["VerticalBlur"];
			// HDR extraction starts on the fake variant; ExtractHDR is loaded but not chosen here.
			hdrExtractionTechnique = ExtractFakeHDR;
			// The default technique stays active until SetCurrentTechnique or another assignment
			// changes it.
			effect.CurrentTechnique = DefaultTechnique;

			//Frame Parameters
			frameParameter = effect.Parameters["frame"];
			downsampledFrameParameter = effect.Parameters["downsampledFrame"];
			texelSizeParameter = effect.Parameters["texelSize"];
	
			//Blur Parameters
			blurredColorFactor = effect.Parameters["blurredColorFactor"];
			
			//distortion Parameters
			distortionMapParameter = effect.Parameters["distortionMap"];
			frameToDistortParameter = effect.Parameters["frameToDistort"];

			//color Parameters
			primaryColorParameter = effect.Parameters["primaryColor"];
			secondaryColorParameter = effect.Parameters["secondaryColor"];

			//addtive Parameters
			additiveFrameParameter = effect.Parameters["additiveFrame"];

			//frame details
			int width = graphics.GraphicsDevice.Viewport.Width / 4;
			int height = graphics.GraphicsDevice.Viewport.Height / 4;
			// Integer division truncates, so a 1280x720 viewport gives 320x180 and a texel size of
			// (1/320, 1/180), about (0.0031, 0.0056).
			texelSize = new Vector2(1.0f / width, 1.0f / height);
			texelSizeParameter.SetValue(texelSize);

			//distortion intensities
			distortionScaleParameter = effect.Parameters["distortionScale"];

            //setting the values into the effect
			Vector2 scale = new Vector2(1.0f / graphics.GraphicsDevice.Viewport.Width, 1.0f / graphics.GraphicsDevice.Viewport.Height);
			// Expresses 200 full-resolution pixels in texture units; a 1280-wide viewport gives
			// 200/1280 = 0.15625 horizontally.
			scale = scale * new Vector2(200.0f, 200.0f);
			distortionScaleParameter.SetValue(scale);
			 
			//render target creation
			depthBufferImage = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, 1, SurfaceFormat.Single, graphics.GraphicsDevice.PresentationParameters.MultiSampleType, graphics.GraphicsDevice.PresentationParameters.MultiSampleQuality);
			// Set once here; it keeps 1.5 unless a caller sets the parameter again.
			blurredColorFactor.SetValue(1.5f);
			frame = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, 1, SurfaceFormat.Color, graphics.GraphicsDevice.PresentationParameters.MultiSampleType, graphics.GraphicsDevice.PresentationParameters.MultiSampleQuality);
			// The two quarter-size targets share the width and height used for texelSize, so texel
			// offsets in the shader line up with their pixels.
			downsampledFrame = new RenderTarget2D(graphics.GraphicsDevice, width, height, 1, SurfaceFormat.Color, graphics.GraphicsDevice.PresentationParameters.MultiSampleType, graphics.GraphicsDevice.PresentationParameters.MultiSampleQuality);
			frameToBlur = new RenderTarget2D(graphics.GraphicsDevice, width, height, 1, SurfaceFormat.Color, graphics.GraphicsDevice.PresentationParameters.MultiSampleType, graphics.GraphicsDevice.PresentationParameters.MultiSampleQuality);

			vertices = new VertexPositionTexture[4];
			Vector3 position = new Vector3(-1, 1, 0);
			Vector2 textureCoordinate = new Vector2(0, 0);

			vertices[0] = new VertexPositionTexture(position, textureCoordinate);
			position = new Vector3(1, -1, 0);
			textureCoordinate = new Vector2(1, 1);
			vertices[1] = new VertexPositionTexture(position, textureCoordinate);
			position = new Vector3(-1, -1, 0);
			textureCoordinate = new Vector2(0, 1);
			vertices[2] = new VertexPositionTexture(position, textureCoordinate);
			position = new Vector3(1, 1, 0);
			textureCoordinate = new Vector2(1, 0);
			vertices[3] = new VertexPositionTexture(position, textureCoordinate);
			vertexBuffer = new VertexBuffer(graphics.GraphicsDevice, VertexPositionTexture.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);	
			
			vertexBuffer.SetData<VertexPositionTexture>(vertices);

			// Triangles are top-left, bottom-right, bottom-left and top-left, top-right,
			// bottom-right; both wind clockwise on screen, so culling treats them alike.
			indices = new short[6];
			indices[0] = 0;
			indices[1] = 1;
			indices[2] = 2;
			indices[3] = 0;
			indices[4] = 3;
			indices[5] = 1;	
			vertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice, VertexPositionTexture.VertexElements);			
			// Draw passes raw vertex arrays, so the device needs this declaration set when
			// drawing.
			graphics.GraphicsDevice.VertexDeclaration = vertexDeclaration;
		}

		#endregion
		#region Methods
		public void SetCurrentTechnique(string techniqueName)
		{
			// The name must match a technique in the postProcess effect.
			effect.CurrentTechnique = effect.Techniques[techniqueName];
		}
		/// <summary>
		/// Only pass 0 of the current technique runs; parameters should be set before calling,
		/// since the pass begins here.
		/// </summary>
		public void Draw(ref GraphicsDeviceManager graphics)
		{
			effect.Begin();
			effect.CurrentTechnique.Passes[0].Begin();
			// Six indices over four vertices give two primitives.
			graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, 2);
			effect.CurrentTechnique.Passes[0].End();
			effect.End();
		}
		/// <summary>
		/// Draws using a custom effect.
		/// </summary>
		/// <param name="graphics">Current graphics device</param>
		/// <param name="customEffect">Effect you want to use to draw the quad</param>
		public void Draw(ref GraphicsDeviceManager graphics, Effect customEffect, string techniqueName)
		{

			// The custom effect's current technique is changed and stays changed after the call
			// returns.
			customEffect.CurrentTechnique = customEffect.Techniques[techniqueName];
			customEffect.Begin();
			customEffect.Techniques[techniqueName].Passes[0].Begin();
			graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, 2);
			customEffect.Techniques[techniqueName].Passes[0].End();
			customEffect.End();
		}
        #endregion
    }
}
