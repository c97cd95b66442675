// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics: the graphics device, render targets, textures, vertices):
// not the real framework, written for this game's calls. Nothing is rendered; after each frame the device prints the
// texts that SpriteBatch.DrawString drew, grouped by the surface they were drawn on.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color, Single }
    public enum DepthFormat { Depth15Stencil1, Depth24, Depth24Stencil4, Depth24Stencil8, Depth24Stencil8Single }
    public enum MultiSampleType { None, FourSamples }
    public enum DeviceType { Hardware }
    public enum Blend { SourceAlpha, InverseSourceAlpha }
    public enum BlendFunction { Add }
    public enum CompareFunction { Always }
    public enum CullMode { None, CullCounterClockwiseFace }
    public enum PrimitiveType { PointList, TriangleList }
    public enum BufferUsage { None, WriteOnly }
    public enum CubeMapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public struct Viewport
    {
        public int X, Y, Width, Height;
    }

    public class DisplayMode
    {
        /// <summary>
        /// Fixed at 1280 by 720 in Color format, where XNA reports the adapter's real current mode.
        /// </summary>
        public int Width = 1280;
        public int Height = 720;
        public SurfaceFormat Format = SurfaceFormat.Color;
    }

    public class PresentationParameters
    {
        public int BackBufferWidth = 1280;
        public int BackBufferHeight = 720;
        public MultiSampleType MultiSampleType = MultiSampleType.None;
        public int MultiSampleQuality;
    }

    public class RenderState
    {
        public Blend SourceBlend, DestinationBlend;
        public bool AlphaBlendEnable, AlphaTestEnable, DepthBufferEnable = true, DepthBufferWriteEnable = true;
        public CompareFunction AlphaFunction;
        public BlendFunction AlphaBlendOperation;
        public float PointSizeMax;
        public CullMode CullMode = CullMode.CullCounterClockwiseFace;
    }

    public class GraphicsAdapter
    {
        public static GraphicsAdapter DefaultAdapter = new GraphicsAdapter();
        public DisplayMode CurrentDisplayMode = new DisplayMode();

        /// <summary>
        /// Always true here, where XNA asks the adapter whether these formats can be used together.
        /// </summary>
        public bool CheckDepthStencilMatch(DeviceType deviceType, SurfaceFormat adapterFormat, SurfaceFormat renderTargetFormat, DepthFormat depthStencilFormat)
        {
            return true;
        }
    }

    public class GraphicsDevice
    {
        /// <summary>The last screen line composed (what a person running the game reads).</summary>
        public static string LastScreen = "";

        public Viewport Viewport;
        public DisplayMode DisplayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
        public PresentationParameters PresentationParameters;
        public RenderState RenderState = new RenderState();
        public DepthStencilBuffer DepthStencilBuffer;
        public VertexDeclaration VertexDeclaration;

        RenderTarget currentRenderTarget;
        List<string> surfaces = new List<string>();
        Dictionary<string, List<string>> texts = new Dictionary<string, List<string>>();

        public GraphicsDevice(PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
            Viewport = new Viewport { Width = presentationParameters.BackBufferWidth, Height = presentationParameters.BackBufferHeight };
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { currentRenderTarget = renderTarget; }
        public void SetRenderTarget(int renderTargetIndex, RenderTargetCube renderTarget, CubeMapFace face) { currentRenderTarget = renderTarget; }
        public RenderTarget GetRenderTarget(int renderTargetIndex) { return currentRenderTarget; }

        public void Clear(Color color) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) { }

        internal void RecordText(string text)
        {
            string label = currentRenderTarget == null ? "screen" : currentRenderTarget.CreationNumber.ToString();
            List<string> list;
            if (!texts.TryGetValue(label, out list))
            {
                list = new List<string>();
                texts[label] = list;
                surfaces.Add(label);
            }
            list.Add(string.Join(" ", text.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        /// <summary>Ends the frame: prints the texts drawn in it when they differ from the last line printed.</summary>
        public void Present()
        {
            StringBuilder line = new StringBuilder();
            foreach (string label in surfaces)
            {
                if (line.Length > 0)
                    line.Append(" || ");
                line.Append(label).Append(": ").Append(string.Join(" | ", texts[label]));
            }
            surfaces.Clear();
            texts.Clear();
            string screen = line.ToString();
            if (screen != LastScreen)
            {
                LastScreen = screen;
                Console.WriteLine(screen);
            }
        }
    }

    public class Texture
    {
        public int Width, Height;
    }

    public class Texture2D : Texture
    {
        Array data;

        /// <summary>
        /// The device is ignored and may be null, as GamerProfile passes it, where XNA throws
        /// ArgumentNullException for a null device.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void SetData<T>(T[] data) where T : struct { this.data = (T[])data.Clone(); }

        public void GetData<T>(T[] data) where T : struct
        {
            if (this.data != null)
                Array.Copy(this.data, data, Math.Min(this.data.Length, data.Length));
        }
    }

    public class TextureCube : Texture { }

    public class RenderTarget
    {
        static int created;
        /// <summary>Counts the render targets in the order they were created (the label of their screen texts).</summary>
        public int CreationNumber = ++created;
        public MultiSampleType MultiSampleType;
        public int MultiSampleQuality;

        public void Dispose() { }
    }

    public class RenderTarget2D : RenderTarget
    {
        Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0) { }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
        {
            MultiSampleType = multiSampleType;
            MultiSampleQuality = multiSampleQuality;
            texture = new Texture2D(graphicsDevice, width, height);
        }

        public Texture2D GetTexture() { return texture; }
    }

    public class RenderTargetCube : RenderTarget
    {
        TextureCube texture;

        public RenderTargetCube(GraphicsDevice graphicsDevice, int size, int numberLevels, SurfaceFormat format)
        {
            texture = new TextureCube { Width = size, Height = size };
        }

        public TextureCube GetTexture() { return texture; }
    }

    public class DepthStencilBuffer
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
            : this(graphicsDevice, width, height, format, MultiSampleType.None, 0) { }

        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format, MultiSampleType multiSampleType, int multiSampleQuality) { }

        public void Dispose() { }
    }

    public enum VertexElementFormat { Single, Vector2, Vector3, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, PointSize, TextureCoordinate, Color }

    public struct VertexElement
    {
        public VertexElement(int stream, int offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, int usageIndex) { }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }

        public void Dispose() { }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public static int SizeInBytes = sizeof(float) * 5;
        public static VertexElement[] VertexElements = new VertexElement[] {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    public class VertexBuffer
    {
        byte[] bytes;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { bytes = MemoryMarshal.AsBytes(data.AsSpan()).ToArray(); }

        /// <summary>Reads elementCount values, one every vertexStride bytes from offsetInBytes.</summary>
        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            for (int i = 0; i < elementCount; i++)
                data[startIndex + i] = MemoryMarshal.Read<T>(bytes.AsSpan(offsetInBytes + i * vertexStride));
        }
    }
}
