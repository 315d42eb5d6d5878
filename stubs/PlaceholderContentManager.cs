// Stand-in for the game's missing art. Every asset name the game asks for is a hidden key with no asset
// behind it, so this content manager loads a real .xnb where the content pipeline built one and
// otherwise answers by type with a blank placeholder: one plain white texture, one short silent sound,
// the one font the pipeline builds, a BasicEffect, and no song.
using System;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public sealed class PlaceholderContentManager : ContentManager
{
    Texture2D blankTexture;
    SoundEffect silentSound;

    public PlaceholderContentManager(IServiceProvider services, string rootDirectory)
        : base(services, rootDirectory)
    {
    }

    public override T Load<T>(string assetName)
    {
        if (File.Exists(Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName + ".xnb")))
            return base.Load<T>(assetName);
        lock (this)
        {
            if (typeof(T) == typeof(SpriteFont))
                return base.Load<T>("Font");
            GraphicsDevice device = ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            if (typeof(T) == typeof(Texture2D))
            {
                if (blankTexture == null)
                {
                    blankTexture = new Texture2D(device, 64, 64);
                    uint[] white = new uint[64 * 64];
                    Array.Fill(white, 0xFFFFFFFF);
                    blankTexture.SetData(white);
                }
                return (T)(object)blankTexture;
            }
            if (typeof(T) == typeof(SoundEffect))
            {
                if (silentSound == null)
                    silentSound = new SoundEffect(new byte[2205 * 2], 22050, AudioChannels.Mono);
                return (T)(object)silentSound;
            }
            if (typeof(T) == typeof(Effect))
                return (T)(object)new BasicEffect(device);
            return default(T);
        }
    }
}
