/*
 * Helpers for Direct3D 11 rendering through SlimDX: converting homogeneous Vector4 points to
 * Vector3, describing a vertex made of a position and a color for the input assembler, and
 * creating a GPU buffer from a managed array. The field order of VertexContents and the order of
 * its VertexElements list line up, so an array of these structs matches an input layout built from
 * that list.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Runtime.CompilerServices;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D10;
using SlimDX.DXGI;
using Buffer = SlimDX.Direct3D10.Buffer;
using Device = SlimDX.Direct3D10.Device;
using Resource = SlimDX.Direct3D10.Resource;
using Welbetor.LS.PF.Utility;
using Device1 = SlimDX.Direct3D11.Device;
using RasterizerStateDescription1 = SlimDX.Direct3D11.RasterizerStateDescription;
using Resource1 = SlimDX.Direct3D11.Resource;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    static class Vector4Extensions
    {
        public static Vector3 ToVector3(this Vector4 v)
        {
            // Perspective divide: each component is divided by W, so (2, 4, 6, 2) becomes (1, 2,
            // 3). A W of zero yields infinities or NaN under float division rather than an
            // exception.
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }
    }

    struct VertexContents
    {
        public Vector3 Position;
        public Vector3 Color;
        /// <summary>
        /// Two Vector3 fields of three floats each give 24 bytes, the stride from one vertex to the
        /// next.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf(typeof(VertexContents)); } }
        /// <summary>
        /// POSITION uses the default offset 0, and COLOR uses AppendAligned, which places it right
        /// after, at byte 12; reordering the struct fields would break this match.
        /// </summary>
        public static readonly SlimDX.Direct3D11.InputElement[] VertexElements = new[]
                                                  {
                                                      new SlimDX.Direct3D11.InputElement
                                                          {
                                                              SemanticName = "POSITION",
                                                              Format = SlimDX.DXGI.Format.R32G32B32_Float,
                                                          },
                                                      new SlimDX.Direct3D11.InputElement
                                                          {
                                                              SemanticName = "COLOR",
                                                              Format = SlimDX.DXGI.Format.R32G32B32_Float,
                                                              AlignedByteOffset = SlimDX.Direct3D11.InputElement.AppendAligned,
                                                          }            
                                                  };
    }
    class DirectXHelper
    {
        public static SlimDX.Direct3D11.Buffer CreateBuffer(SlimDX.Direct3D11.Device graphicsDevice, SlimDX.Direct3D11.BindFlags bindFlags, Array userBuffer)
        {
            // The array is wrapped in a readable, writable DataStream whose length sets the buffer
            // size, e.g. three VertexContents give 72 bytes. The stream is disposed once the
            // buffer has been created with it as initial data.
            using (var stream = new SlimDX.DataStream(userBuffer, true, true))
            {
                return new SlimDX.Direct3D11.Buffer(graphicsDevice,
                                                    stream,
                                                    new SlimDX.Direct3D11.BufferDescription
                                                    {
                                                        SizeInBytes = (int)stream.Length,
                                                        BindFlags = bindFlags
                                                    });
            }
        }
    }

}
