/*
 * Draws debug text over the level when Configuration.DEBUG_SHOW_STATISTICS is set. The
 * getStatistic() strings of every layer implementing IStatistic are joined into one red block near
 * the top right. A second batch then writes the player's update and draw counters, jump timers,
 * health, state, velocity, collision force and translation in a column on the left. The
 * SpriteBatch is the level's and is taken in LoadContentLayer, so that must run before DrawLayer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Oozi
{
    /**
     * Warstwa rysuje statystyki.
     */
    public class DebudLayerStatistics : LevelLayerAbstract
    {

        /// <summary>
        /// Shared with the level, not owned here; it is set in LoadContentLayer and is null until
        /// then.
        /// </summary>
        SpriteBatch spriteBatch;

        public DebudLayerStatistics(Level level)
            : base(level, "DEBUG-Statistics")
        {

		}

        protected override void LoadContentLayer()
        {
            spriteBatch = level.spriteBatch;
        }


        protected override void DrawLayer(GameTime gameTime)
        {
            if (Configuration.DEBUG_SHOW_STATISTICS)
            {
                try
                {
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                    // Still 0 when read at the draw call, so the joined block is drawn at y 20,
                    // 300 px left of the viewport's right edge.
                    int stringCounter = 0;
                    string stats = "";
                    // Each matching layer adds a leading newline, so the block starts with an
                    // empty line; with no IStatistic layers an empty string is drawn.
                    foreach (IDrawable gameComponent in level.layers)
                        if (gameComponent is Oozi.IStatistic)
                        {
                            stats += "\n"+((Oozi.IStatistic)gameComponent).getStatistic();
                        }

                    spriteBatch.DrawString(level.defaultFont, stats, new Vector2(
                            level.GraphicsDevice.Viewport.Width - 300,
                            20 + stringCounter++ * 35), Color.Red);
					spriteBatch.End();

                    // Anchor of the player column: rows sit 25 px apart, from y 475 (pos.Y - 125)
                    // up to 675 (pos.Y + 75), all at x 30.
                    Vector2 pos = new Vector2(30, 600);

                    // draw stats
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                    spriteBatch.DrawString(level.defaultFont, "update " + level.player.updateCount + " draw " + level.player.drawCount, new Vector2(pos.X,
                            pos.Y + 75), Color.Red);
                    spriteBatch.DrawString(level.defaultFont, "wysokosc jump " + level.player.jumpHight, new Vector2(pos.X,
                            pos.Y + 50), Color.Red);
                    spriteBatch.DrawString(level.defaultFont, "czas przycisku jump " + level.player.timerJumpKey, new Vector2(pos.X,
                            pos.Y + 25), Color.Red);
                    spriteBatch.DrawString(level.defaultFont, "czas przycisku double jump " + level.player.timerDoubleJumpKey, new Vector2(pos.X,
                            pos.Y + 0), Color.Red);
                    spriteBatch.DrawString(level.defaultFont, "health " + level.player.health, new Vector2(pos.X,
                            pos.Y - 25), Color.Red);


                    spriteBatch.DrawString(level.defaultFont, "state " + level.player.getPlayerState() + " isProteced()=" + level.player.isProtected(),
                            new Vector2(pos.X, pos.Y - 50), Color.Red);


                    // Format {0:f2} prints two decimals, so a velocity of 123.456 shows as 123.46.
                    spriteBatch.DrawString(level.defaultFont, "predkosc[px/s] = X:" + string.Format("{0:f2}", level.player.velocity.X) + " Y:" + string.Format("{0:f2}", level.player.velocity.Y),
                            new Vector2(pos.X, pos.Y - 75), Color.Red);
                    spriteBatch.DrawString(level.defaultFont, "kolizje[px] = X:" + string.Format("{0:f2}", level.player.forceCollision.X) + " Y:" + string.Format("{0:f2}", level.player.forceCollision.Y),
                            new Vector2(pos.X, pos.Y - 100), Color.Red);
                    spriteBatch.DrawString(level.defaultFont, "przesuniecie[px/klatke] = X:" + string.Format("{0:f2}", level.player.translation.X) + " Y:" + string.Format("{0:f2}", level.player.translation.Y),
                            new Vector2(pos.X, pos.Y - 125), Color.Red);
                }
                catch (Exception) { }
                // Closes the second batch on success; if an exception was swallowed while the
                // joined string was being built, it closes the first batch instead.
                spriteBatch.End();
			}
		}
	}
}
