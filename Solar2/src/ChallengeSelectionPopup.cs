/*
 * Renders one challenge mission as a selectable menu panel: its name, its mission description and
 * its best recorded stat, plus either the easy, medium and hard target values or the result of the
 * latest attempt. The constructor builds and styles every text box once. Activate then fills in
 * text and colours for a given mission id. Draw paints a translucent background over the hit area,
 * then draws the boxes with the panel's Position. The two-argument Activate sets mode 0 (targets);
 * the five-argument one runs it first and then switches to mode 1 (latest result), and Draw picks
 * which group of boxes to show from mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class ChallengeSelectionPopup: MenuItem
    {
        Epsilon epsilon;
        /// <summary>
        /// Selects what Draw shows below the best value: 0 draws the three difficulty targets, 1
        /// draws the latest result boxes, and any other value draws neither group.
        /// </summary>
        int mode = 0;
        /// <summary>
        /// failed and latestScore are copied from the arguments of the five-argument Activate; the
        /// text shown is built there from the arguments themselves.
        /// </summary>
        bool failed = false;
        int latestScore = 0;
        
        public SpriteFont font;

        TextBox nameTextBox;
        TextBox bestBox;
        TextBox bestValueBox;
        TextBox descriptionBox;

        TextBox easyBox;
        TextBox mediumBox;
        TextBox hardBox;
        TextBox easyValueBox;
        TextBox mediumValueBox;
        TextBox hardValueBox;

        /// <summary>
        /// mis is the mission id last passed to Activate and is what GetMis returns; stat is the
        /// statistic key taken from the ChallengeMission, used to look up the best value and its
        /// unit text.
        /// </summary>
        string mis;
        string stat;

        TextBox latestBox;
        TextBox latestValueBox;

        #region Initialisation

        public ChallengeSelectionPopup (SpriteFont font, Epsilon epsilon, MenuItemSelected selectedCallback): base (selectedCallback)
        {
            this.epsilon = epsilon;
            this.font = font;
            SetAudio (epsilon.Main.GlobalAudio, "menu_rollover", "menu_select");


            // Width from the Large size and height from the Header size give the title its own
            // scale vector.
            Vector2 nameVector = new Vector2 (MenuScreen.GetSize (FontSize.Large).X, MenuScreen.GetSize (FontSize.Header).Y);

            // static common stuff
            nameTextBox = new TextBox (font); 
            nameTextBox.Position = new Vector2 (10, 8);
            nameTextBox.TextColor = MenuScreen.SolarYellow;
            nameTextBox.TextAlign = Align.left;
            nameTextBox.ScaleVector = nameVector;

            descriptionBox = new TextBox (font);
            descriptionBox.Position = new Vector2 (15, 50);
            descriptionBox.TextColor = new Color (210, 210, 210);
            descriptionBox.TextAlign = Align.left;
            descriptionBox.ScaleVector = MenuScreen.GetSize (FontSize.Small);
            
            // Box positions are set once here, and Draw passes the panel's Position to every box.
            bestBox = new TextBox (font);
            bestBox.Text = Strung.Get ("challenges_best");
            bestBox.Position = new Vector2 (830, 6);
            bestBox.TextColor = Color.LightGray;
            bestBox.TextAlign = Align.center;
            bestBox.ScaleVector = MenuScreen.GetSize (FontSize.Medium);
            
            bestValueBox = new TextBox (font); 
            bestValueBox.Position = new Vector2 (840, 8);
            bestValueBox.TextColor = Color.White;
            bestValueBox.TextAlign = Align.right;
            bestValueBox.Width = 240;
            bestValueBox.ScaleVector = MenuScreen.GetSize (FontSize.Header);
            
            // latestBox starts with the same label as bestBox, but only mode 1 draws it, and the
            // five-argument Activate replaces its text and colour before switching to that mode.
            latestBox = new TextBox (font);
            latestBox.Text = Strung.Get ("challenges_best");
            latestBox.Position = new Vector2 (485, 6);
            latestBox.TextColor = Color.LightGray;
            latestBox.TextAlign = Align.center;
            latestBox.ScaleVector = MenuScreen.GetSize (FontSize.Medium);

            latestValueBox = new TextBox (font);
            latestValueBox.Position = new Vector2 (495, 6);
            latestValueBox.TextColor = Color.White;
            latestValueBox.ScaleVector = MenuScreen.GetSize (FontSize.Header);
            latestValueBox.TextAlign = Align.left;
            
            // The easy, medium and hard label colours are reused by Activate to tint the best
            // value by the tier it reaches, so changing them here changes that tint too.
            easyBox = new TextBox (font);
            easyBox.Text = Strung.Get ("challenges_easy");
            easyBox.Position = new Vector2 (374, 20);
            easyBox.TextColor = Color.Lerp (Color.White, new Color (0, 220, 0), 0.8f);
            easyBox.ScaleVector = MenuScreen.GetSize (FontSize.Small);
            easyBox.TextAlign = Align.center;
            
            easyValueBox = new TextBox (font); 
            easyValueBox.Position = new Vector2 (380, 20);
            easyValueBox.TextColor = Color.White;
            easyValueBox.ScaleVector = MenuScreen.GetSize (FontSize.Medium);
            easyValueBox.TextAlign = Align.left;
            
            mediumBox = new TextBox (font);
            mediumBox.Text = Strung.Get ("challenges_medium");
            mediumBox.Position = new Vector2 (541, 20);
            mediumBox.TextColor = Color.Lerp (Color.White, Color.Yellow, 0.9f);
            mediumBox.ScaleVector = MenuScreen.GetSize (FontSize.Small);
            mediumBox.TextAlign = Align.center;
            
            mediumValueBox = new TextBox (font); 
            mediumValueBox.Position = new Vector2 (547, 20);
            mediumValueBox.TextColor = Color.White;
            mediumValueBox.ScaleVector = MenuScreen.GetSize (FontSize.Medium);
            mediumValueBox.TextAlign = Align.left;

            hardBox = new TextBox (font);
            hardBox.Text = Strung.Get ("challenges_hard");
            hardBox.Position = new Vector2 (680, 20);
            hardBox.TextColor = Color.Lerp (Color.White, Color.Red, 0.8f);
            hardBox.ScaleVector = MenuScreen.GetSize (FontSize.Small);
            hardBox.TextAlign = Align.center;
            
            hardValueBox = new TextBox (font); 
            hardValueBox.Position = new Vector2 (686, 20);
            hardValueBox.TextColor = Color.White;
            hardValueBox.ScaleVector = MenuScreen.GetSize (FontSize.Medium);
            hardValueBox.TextAlign = Align.left;


            // outline the text
            nameTextBox.SetOutline (1, MenuScreen.OutlineColor);

            bestBox.SetOutline (1, MenuScreen.OutlineColor);
            bestValueBox.SetOutline (1, MenuScreen.OutlineColor);

            latestBox.SetOutline (1, MenuScreen.OutlineColor);
            latestValueBox.SetOutline (1, MenuScreen.OutlineColor);

            easyBox.SetOutline (1, MenuScreen.OutlineColor);
            easyValueBox.SetOutline (1, MenuScreen.OutlineColor);
            mediumBox.SetOutline (1, MenuScreen.OutlineColor);
            mediumValueBox.SetOutline (1, MenuScreen.OutlineColor);
            hardBox.SetOutline (1, MenuScreen.OutlineColor);
            hardValueBox.SetOutline (1, MenuScreen.OutlineColor);

            
            // Eases the highlight amount with a quadratic in-out curve over 0.15; Draw reads its
            // Value to brighten the background.
            HighlightTransition = new EasedFloat (0.15f, Ease.quadEaseInOut);
            
        }

        
        /// <summary>
        /// Shows a finished attempt. It runs the two-argument Activate first, which resets mode to
        /// 0 and sets stat, and only then switches to mode 1. The order matters: the latest-value
        /// text below reads stat, and calling the two-argument overload afterwards would put the
        /// panel back into target mode.
        /// </summary>
        public void Activate(string mis, ChallengeMission challengeMission, int newScore, bool highScore, bool failed)
        {
            Activate (mis, challengeMission);
            this.mode = 1;
            this.failed = failed;
            latestScore = newScore;


            // highScore picks a green new-high-score label; otherwise a grey latest-score label is
            // used.
            if(highScore)
            {
                latestBox.Text = Strung.Get ("challenges_newhighscore");
                latestBox.TextColor = new Color(0,255,0);
            }
            else
            {
                latestBox.Text = Strung.Get ("challenges_latestscore");
                latestBox.TextColor = Color.LightGray;
            }
            
            // A failed attempt shows the failure text in red in place of newScore, so the score
            // itself is not displayed in that case; the leading spaces are part of the text.
            if(failed)
            {
                latestValueBox.Text = "   "+Strung.Get ("challenges_latestfail");
                latestValueBox.TextColor = Color.Red;
                
            }
            else
            {
                // Time challenges format the score through ChallengeMission.FormatTime; the others
                // show the raw number followed by the localised description of stat.
                latestValueBox.Text = (challengeMission.isTime)? ChallengeMission.FormatTime(newScore) : newScore.ToString()+" "+Strung.Get (StatsData.GetDescription (stat));
                latestValueBox.TextColor = Color.White;
                
            }            
        }
        

        
        /// <summary>
        /// Fills the panel for mission id mis in target mode. challengeMission must not be null,
        /// since its fields are read straight away. The best value comes from StatsData for the
        /// mission's stat, and the three targets use the same time-or-number formatting.
        /// </summary>
        public void Activate (string mis, ChallengeMission challengeMission)
        {
            this.mode = 0;
            this.mis = mis;
            stat = challengeMission.stat;
            
            
            nameTextBox.Text = MissionData.GetName (mis);

            bestValueBox.Text = (challengeMission.isTime)? ChallengeMission.FormatTime(StatsData.GetInteger (stat)) : StatsData.GetInteger (stat).ToString ()+" "+Strung.Get (StatsData.GetDescription (stat));

            easyValueBox.Text = (challengeMission.isTime)? ChallengeMission.FormatTime(challengeMission.easyValue) : challengeMission.easyValue.ToString ();
            mediumValueBox.Text = (challengeMission.isTime)? ChallengeMission.FormatTime(challengeMission.mediumValue) : challengeMission.mediumValue.ToString ();
            hardValueBox.Text = (challengeMission.isTime)? ChallengeMission.FormatTime(challengeMission.hardValue) : challengeMission.hardValue.ToString ();

            // check if it's completed first
            if (!MissionData.IsEitherCompleted (mis)) {
                bestValueBox.Text = (challengeMission.isTime)? "??" : "?? "+Strung.Get (StatsData.GetDescription (stat));
                bestValueBox.TextColor = Color.White;
            } else {
           
                // Now highlight what's left
                if (challengeMission.lowerIsBetter) {
                    if (StatsData.GetInteger (stat) <= challengeMission.hardValue) {
                        bestValueBox.TextColor = hardBox.TextColor;
                    } else if (StatsData.GetInteger (stat) <= challengeMission.mediumValue) {
                        bestValueBox.TextColor = mediumBox.TextColor;
                    } else if (StatsData.GetInteger (stat) <= challengeMission.easyValue) {
                        bestValueBox.TextColor = easyBox.TextColor;
                    } else {
                        bestValueBox.TextColor = Color.White;
                    }
                } else {
                    if (StatsData.GetInteger (stat) >= challengeMission.hardValue) {
                        bestValueBox.TextColor = hardBox.TextColor;
                    } else if (StatsData.GetInteger (stat) >= challengeMission.mediumValue) {
                        bestValueBox.TextColor = mediumBox.TextColor;
                    } else if (StatsData.GetInteger (stat) >= challengeMission.easyValue) {
                        bestValueBox.TextColor = easyBox.TextColor;
                    } else {
                        bestValueBox.TextColor = Color.White;
                    }
                }
            }

            // The base item's Description is emptied, and the mission description goes into
            // descriptionBox, which is drawn inside the panel.
            Description = "";
            descriptionBox.SetText (MissionData.GetDescription (mis));

        }

        public string GetMis ()
        {
            return mis;
        }
        
        #endregion

        /// <summary>
        /// Draws a white rectangle over HitArea at opacity localAlpha times 0.15, rising to 0.20
        /// when HighlightTransition.Value is 1. It then draws the name, description and best boxes,
        /// and after them the group chosen by mode.
        /// </summary>
        public override void Draw (SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            Vector2 vec = Position;
            Color c = Color.White;
            float basicAlpha = 0.15f;
            
            spriteBatch.Draw (PowerMain.BlankTexture, HitArea, c * (localAlpha * (basicAlpha + HighlightTransition.Value * 0.05f)));

            nameTextBox.Draw (spriteBatch, localAlpha, vec);
            descriptionBox.Draw (spriteBatch, localAlpha, vec);
            bestBox.Draw (spriteBatch, localAlpha, vec);
            bestValueBox.Draw (spriteBatch, localAlpha, vec);
            
            
            if(mode == 0)
            {
                easyBox.Draw (spriteBatch, localAlpha, vec);
                mediumBox.Draw (spriteBatch, localAlpha, vec);
                hardBox.Draw (spriteBatch, localAlpha, vec);
                
                easyValueBox.Draw (spriteBatch, localAlpha, vec);
                mediumValueBox.Draw (spriteBatch, localAlpha, vec);
                hardValueBox.Draw (spriteBatch, localAlpha, vec);
                
            }
            else if(mode == 1)
            {
                latestBox.Draw (spriteBatch, localAlpha, vec);
                latestValueBox.Draw (spriteBatch, localAlpha, vec);
               
            }
        }
    }
}
