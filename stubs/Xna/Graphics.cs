// Part of the stand-in for XNA 3.1: the graphics types (all but Color). They draw nothing: no
// picture is made. They keep what the game reads back: the viewport, texture sizes and pixels,
// effect parameters and techniques by name, model meshes, parts and bones. SpriteBatch notes the
// texture names and strings drawn for the frame line. Draw calls, render states, buffers, render
// targets and depth buffers are accepted and ignored, from any thread.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum BufferUsage
    {
        WriteOnly = 8
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    public enum DepthFormat
    {
    }

    public enum FillMode
    {
        Solid = 3,
        WireFrame = 2
    }

    public enum PrimitiveType
    {
        PointList = 1,
        TriangleList = 4
    }

    public enum SaveStateMode
    {
        SaveState = 1
    }

    public enum SpriteBlendMode
    {
        AlphaBlend = 1
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0
    }

    public enum SpriteSortMode
    {
        BackToFront = 3,
        FrontToBack = 4
    }

    public enum SurfaceFormat
    {
        Color = 1
    }

    public enum VertexElementFormat
    {
        Single = 0,
        Vector2 = 1,
        Vector3 = 2
    }

    public enum VertexElementMethod
    {
        Default = 0
    }

    public enum VertexElementUsage
    {
        Position = 0,
        Normal = 3,
        TextureCoordinate = 5,
        PointSize = 4
    }

    public struct Viewport
    {
        internal Viewport(int width, int height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public float AspectRatio
        {
            get { return (float)Width / Height; }
        }
    }

    public class PresentationParameters
    {
    }

    public sealed class RenderState
    {
        public bool DepthBufferEnable { get; set; }
        public FillMode FillMode { get; set; }
        public float PointSizeMax { get; set; }
        public bool PointSpriteEnable { get; set; }
    }

    public class GraphicsDevice
    {
        private readonly VertexStreamCollection vertices = new VertexStreamCollection();

        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport(width, height);
            PresentationParameters = new PresentationParameters();
            RenderState = new RenderState();
            DepthStencilBuffer = new DepthStencilBuffer(this, width, height, new DepthFormat());
        }

        public Viewport Viewport { get; private set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public RenderState RenderState { get; private set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        public VertexStreamCollection Vertices
        {
            get { return vertices; }
        }

        public void Clear(Color color)
        {
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
        }
    }

    public class DepthStencilBuffer
    {
        /// <summary>
        /// Only the format is kept; the device, width and height are ignored, whereas XNA's
        /// DepthStencilBuffer also reports its Width and Height.
        /// </summary>
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
        {
            Format = format;
        }

        public DepthFormat Format { get; private set; }
    }

    public abstract class Texture
    {
    }

    public class Texture2D : Texture
    {
        internal readonly string assetName;
        private readonly byte[] pixels;

        /// <param name="pixels">R, G, B, A bytes row by row, or null for a black texture</param>
        internal Texture2D(int width, int height, byte[] pixels, string assetName)
        {
            Width = width;
            Height = height;
            this.pixels = pixels;
            this.assetName = assetName;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void GetData<T>(T[] data) where T : struct
        {
            GetData(0, null, data, 0, data.Length);
        }

        /// <summary>
        /// Color texels are the exact bytes of the picture; a uint is packed 0xAARRGGBB as in
        /// XNA 3.1's Color format.
        /// </summary>
        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            // The level argument is ignored and the only pixels read are the ones given at load,
            // where XNA reads the requested mip level.
            Rectangle area = rect.HasValue ? rect.Value : new Rectangle(0, 0, Width, Height);
            Color[] colors = (object)data as Color[];
            uint[] words = (object)data as uint[];
            for (int i = 0; i < elementCount && pixels != null; i++)
            {
                int p = ((area.Y + i / area.Width) * Width + area.X + i % area.Width) * 4;
                if (colors != null)
                {
                    colors[startIndex + i] = new Color(pixels[p], pixels[p + 1], pixels[p + 2], pixels[p + 3]);
                }
                else
                {
                    words[startIndex + i] = (uint)(pixels[p + 3] << 24 | pixels[p] << 16 | pixels[p + 1] << 8 | pixels[p + 2]);
                }
            }
        }
    }

    public class RenderTarget2D
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            // The texture is made without pixels, so GetData on it leaves the destination array as
            // it was, while in XNA a render target's texture holds what was drawn into it;
            // numberLevels and format are ignored.
            texture = new Texture2D(width, height, null, null);
        }

        public Texture2D GetTexture()
        {
            return texture;
        }
    }

    public sealed class SpriteFont
    {
        internal SpriteFont()
        {
        }
    }

    public class SpriteBatch
    {
        private static readonly List<string> screen = new List<string>();

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        /// <summary>
        /// The texture names and strings drawn since the last call, joined with " | ".
        /// </summary>
        internal static string TakeScreen()
        {
            string text = string.Join(" | ", screen.ToArray());
            screen.Clear();
            return text;
        }

        /// <summary>
        /// Begin and End keep no state, so Draw and DrawString are noted even outside a Begin/End
        /// pair, where XNA's SpriteBatch throws InvalidOperationException.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Note(texture.assetName);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Note(texture.assetName);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Note(text);
        }

        public void End()
        {
        }

        private static void Note(string item)
        {
            // Render-target textures have no name; an item drawn again at once (a texture, or a
            // text over its own shadow) is listed once.
            if (item != null && (screen.Count == 0 || screen[screen.Count - 1] != item))
            {
                screen.Add(item);
            }
        }
    }

    /// <summary>
    /// Each SetValue drops its value, unlike XNA, where a parameter keeps what was set for the next
    /// draw and for reading back.
    /// </summary>
    public class EffectParameter
    {
        public void SetValue(bool value)
        {
        }

        public void SetValue(int value)
        {
        }

        public void SetValue(float value)
        {
        }

        public void SetValue(Vector2 value)
        {
        }

        public void SetValue(Vector3 value)
        {
        }

        public void SetValue(Vector4 value)
        {
        }

        public void SetValue(Matrix value)
        {
        }

        public void SetValue(Texture value)
        {
        }
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        /// <summary>
        /// A name that was never seen is answered with a new parameter, which is then kept under
        /// that name, whereas XNA gives null for a name the effect does not declare.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    parameters.Add(name, parameter);
                }
                return parameter;
            }
        }
    }

    public class EffectPass
    {
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        /// <summary>
        /// Every technique has exactly one pass here; in XNA a technique has as many passes as its
        /// effect file declares.
        /// </summary>
        internal EffectPassCollection()
            : base(new EffectPass[] { new EffectPass() })
        {
        }
    }

    public class EffectTechnique
    {
        private readonly EffectPassCollection passes = new EffectPassCollection();

        public EffectPassCollection Passes
        {
            get { return passes; }
        }
    }

    public class EffectTechniqueCollection
    {
        private readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        /// <summary>
        /// As with parameters, an unknown technique name makes and keeps a new technique instead of
        /// giving null as XNA does.
        /// </summary>
        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                if (!techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique();
                    techniques.Add(name, technique);
                }
                return technique;
            }
        }
    }

    public class Effect
    {
        private readonly EffectParameterCollection parameters = new EffectParameterCollection();
        private readonly EffectTechniqueCollection techniques = new EffectTechniqueCollection();

        internal Effect()
        {
            // The starting technique is not reachable under any name in Techniques, while XNA's
            // CurrentTechnique starts as one of the effect's own techniques.
            CurrentTechnique = new EffectTechnique();
        }

        public EffectParameterCollection Parameters
        {
            get { return parameters; }
        }

        public EffectTechniqueCollection Techniques
        {
            get { return techniques; }
        }

        public EffectTechnique CurrentTechnique { get; set; }

        /// <summary>
        /// The clone starts with empty parameter and technique collections and carries nothing over
        /// from this effect, unlike XNA's Clone, which copies the effect with its parameter values.
        /// </summary>
        public Effect Clone(GraphicsDevice device)
        {
            return new Effect();
        }

        public void Begin()
        {
        }

        public void End()
        {
        }

        public void CommitChanges()
        {
        }
    }

    public sealed class ModelBone
    {
        internal ModelBone()
        {
            Transform = Matrix.Identity;
        }

        public Matrix Transform { get; set; }
    }

    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones)
            : base(bones)
        {
        }
    }

    public sealed class ModelMeshPart
    {
        public Effect Effect { get; set; }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection()
            : base(new ModelMeshPart[] { new ModelMeshPart() })
        {
        }
    }

    public sealed class ModelMesh
    {
        private readonly ModelMeshPartCollection meshParts = new ModelMeshPartCollection();

        internal ModelMesh()
        {
        }

        public ModelMeshPartCollection MeshParts
        {
            get { return meshParts; }
        }

        public void Draw()
        {
        }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    /// <summary>
    /// The meshes in file order, each with one part and one bone.
    /// </summary>
    public sealed class Model
    {
        internal Model(int meshCount)
        {
            List<ModelMesh> meshes = new List<ModelMesh>();
            List<ModelBone> bones = new List<ModelBone>();
            for (int i = 0; i < meshCount; i++)
            {
                meshes.Add(new ModelMesh());
                bones.Add(new ModelBone());
            }
            Meshes = new ModelMeshCollection(meshes);
            Bones = new ModelBoneCollection(bones);
        }

        public ModelMeshCollection Meshes { get; private set; }
        public ModelBoneCollection Bones { get; private set; }

        public void CopyBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                destinationBoneTransforms[i] = Bones[i].Transform;
            }
        }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
        }
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
        }

        public static int SizeInBytes
        {
            get { return 32; }
        }

        public static VertexElement[] VertexElements
        {
            get
            {
                return new VertexElement[]
                {
                    new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                    new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                    new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
                };
            }
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
        }

        public void SetData<T>(T[] data) where T : struct
        {
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
        }
    }

    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
        {
        }

        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public sealed class VertexStream
    {
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
        }
    }

    public sealed class VertexStreamCollection
    {
        private readonly VertexStream stream = new VertexStream();

        internal VertexStreamCollection()
        {
        }

        /// <summary>
        /// The index is ignored and every index gives the same stream, where XNA keeps a separate
        /// stream for each index.
        /// </summary>
        public VertexStream this[int index]
        {
            get { return stream; }
        }
    }
}
