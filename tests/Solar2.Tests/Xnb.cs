/*
 * Builds small uncompressed xnb files in memory and loads them with MonoGame's ContentManager. A
 * service provider that holds no graphics device stands in, so no window is needed.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2.Tests;

/// <summary>Writes small .xnb streams and loads them through MonoGame's own ContentManager.</summary>
static class Xnb
{
    public static byte[] Write(string[] readers, Action<BinaryWriter> body)
    {
        var data = new MemoryStream();
        var w = new BinaryWriter(data, Encoding.UTF8);
        // The reader table is each name with version 0; the 0 after it is the count of shared
        // resources that precede the body.
        w.Write7BitEncodedInt(readers.Length);
        foreach (var r in readers) { w.Write(r); w.Write(0); }
        w.Write7BitEncodedInt(0);
        body(w);
        w.Flush();
        var file = new MemoryStream();
        var f = new BinaryWriter(file);
        // The header is "XNBd", version 5, flags 0, then the total size: 4 + 1 + 1 + 4 = 10 header
        // bytes plus the body.
        f.Write(Encoding.ASCII.GetBytes("XNBd")); f.Write((byte)5); f.Write((byte)0);
        f.Write((int)data.Length + 10); f.Write(data.ToArray());
        return file.ToArray();
    }

    public static T Load<T>(byte[] xnb) => new MemoryContent(xnb).Load<T>("asset");

    /// <summary>
    /// Returns itself as the graphics service, with a null device, so the ContentManager can be
    /// built.
    /// </summary>
    sealed class NoDevice : IGraphicsDeviceService, IServiceProvider
    {
        public GraphicsDevice GraphicsDevice => null;
        public event EventHandler<EventArgs> DeviceCreated, DeviceDisposing, DeviceReset, DeviceResetting;
        public object GetService(Type t) => t == typeof(IGraphicsDeviceService) ? this : null;
    }

    sealed class MemoryContent(byte[] xnb) : ContentManager(new NoDevice())
    {
        /// <summary>
        /// Every asset name opens a fresh stream over the same bytes.
        /// </summary>
        protected override Stream OpenStream(string assetName) => new MemoryStream(xnb);
    }
}
