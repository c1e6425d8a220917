// Stand-in written for this project for SlimDX: the Direct3D 11 types that the 3D view calls.
// There is no Direct3D here, so creating a device fails; every other Direct3D object needs a
// device and is never reached. Nothing is rendered.
using System;

namespace SlimDX
{
    public class ComObject : IDisposable
    {
        public object Tag { get; set; }

        public void Dispose()
        {
        }
    }

    /// <summary>A stream over an array of the caller's or over the caller's memory.</summary>
    public class DataStream : IDisposable
    {
        public DataStream(Array userBuffer, bool canRead, bool canWrite)
        {
            // Only the length is kept; the buffer's contents are dropped and cannot be read back.
            // SlimDX wraps the buffer itself for reading and writing.
            Length = Buffer.ByteLength(userBuffer);
        }

        public DataStream(IntPtr userBuffer, long sizeInBytes, bool canRead, bool canWrite)
        {
            Length = sizeInBytes;
        }

        public long Length { get; }

        public void Dispose()
        {
        }
    }

    public class DataBox
    {
        public DataBox(int rowPitch, int slicePitch, DataStream data)
        {
        }
    }
}

namespace SlimDX.D3DCompiler
{
    public class ShaderBytecode : ComObject
    {
        public ShaderBytecode(DataStream data)
        {
        }
    }

    public class ShaderSignature : ComObject
    {
    }
}

namespace SlimDX.DXGI
{
    public enum Format
    {
        R32G32B32A32_Float = 2,
        R32G32B32_Float = 6,
        B8G8R8A8_UNorm = 87,
        R16_UInt = 57,
    }

    public struct SampleDescription
    {
        public SampleDescription(int count, int quality)
        {
        }
    }
}

namespace SlimDX.Direct3D10
{
    public class Device : ComObject
    {
    }

    public class Resource : ComObject
    {
    }

    public class Buffer : Resource
    {
    }
}

namespace SlimDX.Direct3D11
{
    using SlimDX.D3DCompiler;
    using SlimDX.DXGI;

    public enum DriverType { Hardware = 1 }

    [Flags]
    public enum DeviceCreationFlags { None = 0, BgraSupport = 32 }

    public enum FeatureLevel { Level_11_0 = 0xb000 }

    [Flags]
    public enum BindFlags { None = 0, VertexBuffer = 1, IndexBuffer = 2, ShaderResource = 8, RenderTarget = 32 }

    public enum ResourceUsage { Default = 0 }

    [Flags]
    public enum ResourceOptionFlags { None = 0, Shared = 2 }

    [Flags]
    public enum CpuAccessFlags { None = 0 }

    public enum PrimitiveTopology { TriangleList = 4 }

    public enum CullMode { Front = 2, Back = 3 }

    public enum FillMode { Solid = 3 }

    public enum QueryType { Event = 0 }

    [Flags]
    public enum QueryFlags { None = 0 }

    public enum ShaderResourceViewDimension { Texture2D = 4 }

    [Flags]
    public enum ShaderResourceViewExtendedBufferFlags { None = 0 }

    public class Device : ComObject
    {
        /// <summary>There is no Direct3D 11 here: creating a device always fails.</summary>
        public Device(DriverType driverType, DeviceCreationFlags flags, params FeatureLevel[] featureLevels)
        {
            throw new NotSupportedException("No Direct3D 11 device is available (SlimDX stand-in).");
        }

        public DeviceContext ImmediateContext { get; }
    }

    public class DeviceContext : ComObject
    {
        public InputAssemblerWrapper InputAssembler { get; }

        public OutputMergerWrapper OutputMerger { get; }

        public RasterizerWrapper Rasterizer { get; }

        public void ClearRenderTargetView(RenderTargetView view, Color4 color) { }

        public void DrawIndexed(int indexCount, int startIndexLocation, int baseVertexLocation) { }

        public void Flush() { }

        public void End(Asynchronous data) { }

        /// <summary>
        /// This always gives default(T), so an event query reads false here, which SlimDX returns
        /// only while the query is still pending.
        /// </summary>
        public T GetData<T>(Asynchronous data) where T : struct => default(T);

        public void UpdateSubresource(DataBox source, Resource resource, int subresource) { }
    }

    public class InputAssemblerWrapper
    {
        public InputLayout InputLayout { get; set; }

        public PrimitiveTopology PrimitiveTopology { get; set; }

        public void SetVertexBuffers(int slot, VertexBufferBinding vertexBufferBinding) { }

        public void SetIndexBuffer(Buffer indexBuffer, Format format, int offset) { }
    }

    public class OutputMergerWrapper
    {
        public void SetTargets(RenderTargetView renderTargetView) { }
    }

    public class RasterizerWrapper
    {
        public RasterizerState State { get; set; }

        public void SetViewports(Viewport viewport) { }
    }

    public struct Viewport
    {
        public Viewport(float x, float y, float width, float height, float minZ, float maxZ)
        {
        }
    }

    public class Asynchronous : ComObject
    {
    }

    public class Query : Asynchronous
    {
        public Query(Device device, QueryDescription description) { }
    }

    public struct QueryDescription
    {
        public QueryDescription(QueryType type, QueryFlags flags)
        {
        }
    }

    public class Resource : ComObject
    {
    }

    public struct BufferDescription
    {
        public int SizeInBytes { get; set; }

        public BindFlags BindFlags { get; set; }
    }

    public class Buffer : Resource
    {
        public Buffer(Device device, DataStream data, BufferDescription description) { }
    }

    public struct Texture2DDescription
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int MipLevels { get; set; }
        public int ArraySize { get; set; }
        public Format Format { get; set; }
        public SampleDescription SampleDescription { get; set; }
        public ResourceUsage Usage { get; set; }
        public BindFlags BindFlags { get; set; }
        public CpuAccessFlags CpuAccessFlags { get; set; }
        public ResourceOptionFlags OptionFlags { get; set; }
    }

    public class Texture2D : Resource
    {
        public Texture2D(Device device, Texture2DDescription description)
        {
            Description = description;
        }

        public Texture2DDescription Description { get; }
    }

    public struct Texture3DDescription
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Depth { get; set; }
        public int MipLevels { get; set; }
        public Format Format { get; set; }
        public ResourceUsage Usage { get; set; }
        public BindFlags BindFlags { get; set; }
        public CpuAccessFlags CpuAccessFlags { get; set; }
        public ResourceOptionFlags OptionFlags { get; set; }
    }

    public class Texture3D : Resource
    {
        public Texture3D(Device device, Texture3DDescription description, DataBox data)
        {
            Description = description;
        }

        public Texture3DDescription Description { get; }
    }

    public class RenderTargetView : ComObject
    {
        public RenderTargetView(Device device, Resource resource) { }
    }

    public struct ShaderResourceViewDescription
    {
        public int ArraySize { get; set; }
        public ShaderResourceViewDimension Dimension { get; set; }
        public int ElementCount { get; set; }
        public ShaderResourceViewExtendedBufferFlags Flags { get; set; }
        public Format Format { get; set; }
        public int MipLevels { get; set; }
        public int MostDetailedMip { get; set; }
    }

    public class ShaderResourceView : ComObject
    {
        public ShaderResourceView(Device device, Resource resource) { }

        public ShaderResourceView(Device device, Resource resource, ShaderResourceViewDescription description) { }
    }

    public struct RasterizerStateDescription
    {
        public CullMode CullMode { get; set; }

        public FillMode FillMode { get; set; }
    }

    public class RasterizerState : ComObject
    {
        public static RasterizerState FromDescription(Device device, RasterizerStateDescription description) => new RasterizerState();
    }

    public struct InputElement
    {
        public const int AppendAligned = -1;

        public string SemanticName { get; set; }

        public Format Format { get; set; }

        public int AlignedByteOffset { get; set; }
    }

    public class InputLayout : ComObject
    {
        public InputLayout(Device device, ShaderSignature shaderSignature, InputElement[] elements) { }
    }

    public struct VertexBufferBinding
    {
        public VertexBufferBinding(Buffer buffer, int stride, int offset)
        {
        }
    }

    public class Effect : ComObject
    {
        public Effect(Device device, ShaderBytecode data) { }

        public EffectTechnique GetTechniqueByName(string name) => new EffectTechnique();

        public EffectVariable GetVariableByName(string name) => new EffectVariable();
    }

    public class EffectTechnique
    {
        public EffectPass GetPassByName(string name) => new EffectPass();
    }

    public class EffectPass
    {
        public EffectPassDescription Description { get; }

        public void Apply(DeviceContext context) { }
    }

    public struct EffectPassDescription
    {
        public ShaderSignature Signature { get; }
    }

    public class EffectVariable
    {
        public EffectResourceVariable AsResource() => new EffectResourceVariable();

        public EffectMatrixVariable AsMatrix() => new EffectMatrixVariable();

        public EffectScalarVariable AsScalar() => new EffectScalarVariable();

        public EffectVectorVariable AsVector() => new EffectVectorVariable();
    }

    public class EffectResourceVariable : EffectVariable
    {
        public void SetResource(ShaderResourceView view) { }
    }

    public class EffectMatrixVariable : EffectVariable
    {
        public void SetMatrix(Matrix matrix) { }
    }

    public class EffectScalarVariable : EffectVariable
    {
        public void Set(float value) { }

        public void Set(int value) { }
    }

    public class EffectVectorVariable : EffectVariable
    {
        public void Set(Vector3 value) { }
    }
}
