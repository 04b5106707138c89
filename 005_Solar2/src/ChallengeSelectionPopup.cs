/*
 * Renders one selectable challenge row in the challenge menus. The row shows the mission name and
 * the player's stored best for the challenge stat, plus either the easy, medium and hard targets
 * or the latest attempt's result. The constructor lays out fixed text boxes once, and an Activate
 * overload then fills them for one mission; the five-argument overload runs the two-argument one
 * first, then switches the row to result mode. Draw paints a translucent background that brightens
 * with the highlight transition, then the boxes for the current mode. GetMis hands the stored
 * mission key to the selection screens' MissionSelected handlers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using SpriteSheetRuntime;

namespace Solar2 
{
	public class ChallengeSelectionPopup : MenuItem
    {
        Epsilon epsilon;

        public SpriteFont font;

        TextBox nameTextBox;
        TextBox bestBox;
        TextBox bestValueBox;
        TextBox easyBox;
        TextBox mediumBox;
        TextBox hardBox;
        TextBox easyValueBox;
        TextBox mediumValueBox;
        TextBox hardValueBox;

        /// <summary>
        /// Mission key stored by Activate and returned by GetMis.
        /// </summary>
        string mis;
        /// <summary>
        /// Stats key copied from the challenge, used to read the stored best and to look up its
        /// description string.
        /// </summary>
        string stat;
        int mode; // 0 - targets shown, 1 - latest result shown
        
        bool failed;

        int latestScore;
        TextBox latestBox;
        TextBox latestValueBox;

        public ChallengeSelectionPopup(SpriteFont font, Epsilon epsilon, MenuItemSelected selectedCallback)
            : base(selectedCallback)
        {
            this.epsilon = epsilon;
            this.font = font;
            
            SetAudio(epsilon.Main.GlobalAudio, "menu_rollover", "menu_select");
            
            // Set up the text boxes
            Vector2 maxSize = new Vector2(MenuScreen.GetSize(FontSize.Large).X, MenuScreen.GetSize(FontSize.Header).Y);

            // Value boxes start with null text because Activate supplies it; this size pairs the
            // large-font width with the header height.
            nameTextBox = new TextBox(font, null, maxSize, 0, TextBoxAlign.Left);
            nameTextBox.Position = new Vector2(10, 6);
            nameTextBox.Color = MenuScreen.SolarYellow;

            // Each label is right-aligned and its value left-aligned at a slightly larger X, here
            // 830 and 840, so every pair sits around a shared point; Draw passes the item's
            // Position with each box.
            bestBox = new TextBox(font, Strung.Get("challenges_best"), MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Right);
            bestBox.Position = new Vector2(830, 6);
            bestBox.Color = Color.LightGray;

            bestValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Header), 0, TextBoxAlign.Left);
            bestValueBox.Position = new Vector2(840, 6);
            bestValueBox.Color = Color.White;

            // The label text set here is always replaced by the five-argument Activate, the only
            // place this box gets content.
            latestBox = new TextBox(font, Strung.Get("challenges_best"), MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Right);
            latestBox.Position = new Vector2(485, 6);
            latestBox.Color = Color.LightGray;

            latestValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Header), 0, TextBoxAlign.Left);
            latestValueBox.Position = new Vector2(495, 6);
            latestValueBox.Color = Color.White;

            // Difficulty colours are tints of white; for easy, Lerp by 0.8 toward (0, 220, 0)
            // gives about (51, 227, 51). Activate reuses these three colours to tint the best
            // value by the tier reached.
            easyBox = new TextBox(font, Strung.Get("challenges_easy"), MenuScreen.GetSize(FontSize.Small), 0, TextBoxAlign.Right);
            easyBox.Position = new Vector2(374, 20);
            easyBox.Color = Color.Lerp(Color.White, new Color(0, 220, 0), 0.8f);

            easyValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Left);
            easyValueBox.Position = new Vector2(380, 20);
            easyValueBox.Color = Color.White;

            mediumBox = new TextBox(font, Strung.Get("challenges_medium"), MenuScreen.GetSize(FontSize.Small), 0, TextBoxAlign.Right);
            mediumBox.Position = new Vector2(541, 20);
            mediumBox.Color = Color.Lerp(Color.White, Color.Yellow, 0.9f);

            mediumValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Left);
            mediumValueBox.Position = new Vector2(547, 20);
            mediumValueBox.Color = Color.White;

            hardBox = new TextBox(font, Strung.Get("challenges_hard"), MenuScreen.GetSize(FontSize.Small), 0, TextBoxAlign.Right);
            hardBox.Position = new Vector2(680, 20);
            hardBox.Color = Color.Lerp(Color.White, Color.Red, 0.8f);

            hardValueBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Left);
            hardValueBox.Position = new Vector2(686, 20);
            hardValueBox.Color = Color.White;


            nameTextBox.SetOutline(1, MenuScreen.OutlineColor);
            bestBox.SetOutline(1, MenuScreen.OutlineColor);
            bestValueBox.SetOutline(1, MenuScreen.OutlineColor);
            latestBox.SetOutline(1, MenuScreen.OutlineColor);
            latestValueBox.SetOutline(1, MenuScreen.OutlineColor);
            easyBox.SetOutline(1, MenuScreen.OutlineColor);
            easyValueBox.SetOutline(1, MenuScreen.OutlineColor);
            mediumBox.SetOutline(1, MenuScreen.OutlineColor);
            mediumValueBox.SetOutline(1, MenuScreen.OutlineColor);
            hardBox.SetOutline(1, MenuScreen.OutlineColor);
            hardValueBox.SetOutline(1, MenuScreen.OutlineColor);

            // Draw reads this eased value to brighten the background as the row gains highlight.
            HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);
        }

        /// <summary>
        /// Result mode: the base overload runs first and sets mode to 0, so mode must be set to 1
        /// after it or the targets would be drawn instead of the result.
        /// </summary>
        public void Activate(string mis, ChallengeMission challengeMission, int newScore, bool highScore, bool failed)
        {
            Activate(mis, challengeMission);

            mode = 1;

            this.failed = failed;

            latestScore = newScore;
            // A new high score swaps the label text and turns it pure green; otherwise it stays
            // light grey.
            latestBox.Text = highScore ? Strung.Get("challenges_newhighscore") : Strung.Get("challenges_latestscore");
            latestBox.Color = !highScore ? Color.LightGray : new Color(0, 255, 0);

            // A failed attempt shows the fail string in red, padded with three spaces, instead of
            // the score.
            if (failed)
            {
                latestValueBox.Text = "   " + Strung.Get("challenges_latestfail");
                latestValueBox.Color = Color.Red;
            }
            else
            {
                // Time challenges format the score through FormatTime; others show the count
                // followed by the stat's description.
                latestValueBox.Text = !challengeMission.isTime ? 
                                        newScore + " " + Strung.Get(StatsData.GetDescription(stat)) : 
                                        ChallengeMission.FormatTime(newScore);
                latestValueBox.Color = Color.White;
            }

            // Alignment is recomputed after the text changes so the new strings line up at their
            // anchors.
            latestBox.SetAlign();
            latestValueBox.SetAlign();
        }

        /// <summary>
        /// Target mode: fills name, best and the three targets for one mission and resets mode to
        /// 0. challengeMission must not be null, since its fields are read throughout.
        /// </summary>
        public void Activate(string mis, ChallengeMission challengeMission)
        {
            mode = 0;

            this.mis = mis;
            this.stat = challengeMission.stat;

            nameTextBox.Text = MissionData.GetName(mis);
            nameTextBox.SetAlign(TextBoxAlign.Left);

            // The stored best is set here but replaced by placeholders below when the mission has
            // not been completed.
            bestValueBox.Text = !challengeMission.isTime ? 
                                    StatsData.GetInteger(stat) + " " + Strung.Get(StatsData.GetDescription(stat)) : 
                                    ChallengeMission.FormatTime(StatsData.GetInteger(stat));
            
            easyValueBox.Text = !challengeMission.isTime ? 
                                    challengeMission.easyValue.ToString() :
                                    ChallengeMission.FormatTime(challengeMission.easyValue);
            
            mediumValueBox.Text = !challengeMission.isTime ? 
                                    challengeMission.mediumValue.ToString() :
                                    ChallengeMission.FormatTime(challengeMission.mediumValue);
            
            hardValueBox.Text = !challengeMission.isTime ? 
                                    challengeMission.hardValue.ToString() :
                                    ChallengeMission.FormatTime(challengeMission.hardValue);
            
            // For a mission not yet completed, the best shows "??", with the description appended
            // for non-time stats, and stays white.
            if (!MissionData.IsEitherCompleted(mis))
            {
                bestValueBox.Text = !challengeMission.isTime ? "?? " + Strung.Get(StatsData.GetDescription(stat)) : "??";
                bestValueBox.Color = Color.White;
            }
            else
            {
                // Tiers are tested hardest first, so the best value takes the highest tier it
                // reaches. Example with lower is better, easy 120, medium 90, hard 60: a best of
                // 75 fails the 60 check, passes 90, and gets the medium colour. A best above 120
                // stays white.
                if (challengeMission.lowerIsBetter)
                {
                    if (StatsData.GetInteger(stat) <= challengeMission.hardValue)
                    {
                        bestValueBox.Color = hardBox.Color;
                    }
                    else if (StatsData.GetInteger(stat) <= challengeMission.mediumValue)
                    {
                        bestValueBox.Color = mediumBox.Color;
                    }
                    else if (StatsData.GetInteger(stat) <= challengeMission.easyValue)
                    {
                        bestValueBox.Color = easyBox.Color;
                    }
                    else
                    {
                        bestValueBox.Color = Color.White;
                    }
                }
                else
                {
                    // Higher is better mirrors this: with easy 10, medium 20, hard 30, a best of
                    // 25 misses 30, meets 20 and gets the medium colour.
                    if (StatsData.GetInteger(stat) >= challengeMission.hardValue)
                    {
                        bestValueBox.Color = hardBox.Color;
                    }
                    else if (StatsData.GetInteger(stat) >= challengeMission.mediumValue)
                    {
                        bestValueBox.Color = mediumBox.Color;
                    }
                    else if (StatsData.GetInteger(stat) >= challengeMission.easyValue)
                    {
                        bestValueBox.Color = easyBox.Color;
                    }
                    else
                    {
                        bestValueBox.Color = Color.White;
                    }
                }
            }

            // The owning screen shows this Description for the highlighted row.
            this.Description = MissionData.GetDescription(mis);
        }

        /// <summary>
        /// Called by the selection screens' MissionSelected handlers to learn which mission to
        /// start.
        /// </summary>
        public string GetMis()
        {
            return mis;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            Vector2 textPoint = Position;
            
            float alpha = 0.2f;

            Color color = Color.White;

            // Background opacity is localAlpha * (0.2 + 0.2 * highlight), so it goes from 0.2
            // unhighlighted to 0.4 fully highlighted when localAlpha is 1.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, color * (localAlpha * (alpha + HighlightTransition.Value * 0.2f)));

            nameTextBox.Draw(spriteBatch, textPoint, localAlpha);
            bestBox.Draw(spriteBatch, textPoint, localAlpha);
            bestValueBox.Draw(spriteBatch, textPoint, localAlpha);

            // Name and best are drawn in both modes; only the lower line switches between the
            // targets in mode 0 and the latest result in mode 1.
            if (mode == 0)
            {
                easyBox.Draw(spriteBatch, textPoint, localAlpha);
                mediumBox.Draw(spriteBatch, textPoint, localAlpha);
                hardBox.Draw(spriteBatch, textPoint, localAlpha);
                easyValueBox.Draw(spriteBatch, textPoint, localAlpha);
                mediumValueBox.Draw(spriteBatch, textPoint, localAlpha);
                hardValueBox.Draw(spriteBatch, textPoint, localAlpha);
            }
            else if (mode == 1)
            {
                latestBox.Draw(spriteBatch, textPoint, localAlpha);
                latestValueBox.Draw(spriteBatch, textPoint, localAlpha);
            }
        }
    }
}
