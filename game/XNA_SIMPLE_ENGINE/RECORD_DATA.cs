/*
 * Keeps a highscore entry in a form XML serialization can store: the picture is held as width,
 * height and a flat pixel array. SetPicture copies a texture's pixels into that array, and
 * BuildPlayerTexture later rebuilds a texture from them or falls back to the shared generic image.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    /// a highscore record: the winner name, his score and his picture
    /// </summary>
    public struct RECORD_DATA
    {
        public string playerName;
        public int score;

        // the winner picture (from his gamer profile)
        public int pictureWidth;
        public int pictureHeight;
        public Color[] pictureData;

        /// <summary>
        /// left out of the XML; rebuilt from pictureData by BuildPlayerTexture
        /// </summary>
        [XmlIgnore]
        public Texture2D playerTexture;

        public void SetPicture(Texture2D picture)
        {
            pictureWidth = picture.Width;
            pictureHeight = picture.Height;
            // one color per pixel, so a 64x64 picture gives 4096 entries, the count GetData needs
            // to fill
            pictureData = new Color[pictureWidth * pictureHeight];
            picture.GetData(pictureData);
        }

        public void BuildPlayerTexture(ref GraphicsDeviceManager graphics)
        {
            // a record saved without a picture has no pixel data to rebuild from
            if (pictureData == null || pictureData.Length == 0)
            {
                playerTexture = ENGINE_GLOBALS.genericPlayerImage;
                return;
            }
            playerTexture = new Texture2D(graphics.GraphicsDevice, pictureWidth, pictureHeight);
            playerTexture.SetData(pictureData);
        }
    }
}
