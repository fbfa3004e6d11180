/*
 * Shows one text message on screen for a set time. ShowMessage starts the timer, Update adds each
 * frame's elapsed game time and hides the message once the total exceeds the limit, and Draw
 * renders it while it is active. spriteBatch and spriteFont must be assigned before Draw.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GalveTec
{
    public class StatusMessage
    {
        public SpriteBatch spriteBatch;
        public SpriteFont spriteFont;
        public string Message;
        public bool messageActive = false;
        float seconds = 1.0f;
        TimeSpan elapsedTime = TimeSpan.Zero;

        public void ShowMessage(string message, float timeInSeconds)
        {
            messageActive = true;
            Message = message;
            seconds = timeInSeconds;
            elapsedTime = TimeSpan.Zero;
        }

        public void Update(GameTime gameTime)
        {

            if (messageActive)
            {
                elapsedTime += gameTime.ElapsedGameTime;

                if (elapsedTime > TimeSpan.FromSeconds(seconds))
                {
                    elapsedTime = TimeSpan.Zero;
                    messageActive = false;
                }
            }

        }

        public void Draw()
        {

            if (messageActive)
            {
                // BackToFront draws the black copy at depth 0.1 first and the white copy at 0.0
                // over it, giving a 2-pixel drop shadow; SaveState restores device state for later
                // 3D drawing.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
                spriteBatch.DrawString(spriteFont, Message, new Vector2(382, 274), Color.Black,
                        0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.1f);

                spriteBatch.DrawString(spriteFont, Message, new Vector2(380, 272), Color.White,
                                       0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }
        }
    }
}
