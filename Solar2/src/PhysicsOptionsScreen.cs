/*
 * Physics settings sub-screen opened from the pause menu. LoadContent refreshes the highest
 * mission completion ratio, then adds a back item, a header and a Default entry before InitMenu
 * lays the menu out. Default asks for confirmation; on acceptance it resets GameStats physics and
 * moves each existing slider to the reset value. The two MenuItemOn helpers build slider items
 * that are locked behind a completion percentage unless overrideUnlockAll is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Power;


namespace Solar2
{
	class PhysicsOptionsScreen : OptionsScreen
	{
        private OptionsMenuItem gravOption;
        private OptionsMenuItem collisionDamageOption;
        private OptionsMenuItem playerSpeedOption;
        private OptionsMenuItem lifeBuildTimeOption;
        private OptionsMenuItem shipsSpeedOption;
        private OptionsMenuItem lifeExtraShipsOption;
        private OptionsMenuItem lifeExtraTurretsOption;

        PauseMenuScreen pauseScreen;
        /// <summary>
        /// Set by the pause menu only when hackOn is on in the full version; when true, both
        /// helpers skip the completion lock.
        /// </summary>
        bool overrideUnlockAll = false;

        bool fullGodMode = false;
        bool cheatGodMode = false;

        public PhysicsOptionsScreen (Epsilon epsilon, PauseMenuScreen pauseScreen, bool overrideUnlockAll, bool cheatGodMode, bool fullGodMode) : base (epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.overrideUnlockAll = overrideUnlockAll;
            this.cheatGodMode = cheatGodMode;
            this.fullGodMode = fullGodMode;
        }

        public override void LoadContent ()
        {
            base.LoadContent ();
            // Refreshed before any item is built, because the helpers compare against
            // highestMissionCompletionRatio.
            MissionData.UpdateHighestMissionCompletionRatio ();

            AddBackItem (ApplySettingsAndDuck, Strung.Get ("menu_back"));
            AddHeader (Strung.Get ("god_physics"));
            DescriptionYBuffer = 40;
            options.Add (new StandardMenuItem (Main.GlobalAudio,DefaultSelected, menuFont, Strung.Get ("god_default"), Strung.Get ("god_default_description")));
            InitMenu();
		}

        private OptionsMenuItem MenuItemOnAdjustableFloat (float requiredCompletionRatio, string name, string description, SliderRatioCallback sliderCallback, SliderDefaultCallback defaultCallback, AdjustableFloat adjustableFloat, float step)
        {
            bool isDisabled = false;
            // Both sides are rounded to whole percents with Math.Round's default to-even rule;
            // required 0.5 gives 50 and a best of 0.456 gives 46, so 50 > 46 locks the item.
            int completionPercent = (int)Math.Round (requiredCompletionRatio * 100);
            if (!overrideUnlockAll  && completionPercent > (int)Math.Round (Main.CurrentSaveGame.highestMissionCompletionRatio * 100)) {
                isDisabled = true;
                // A locked item's description is replaced by the unlock text showing the percent
                // needed.
                description = string.Format (Strung.Get ("god_unlock"), completionPercent);
            }

            // The slider starts at the adjustable's current Value inside its MinValue..MaxValue
            // range; locked items still get a slider but are flagged IsDisabled.
            OptionsMenuItem item = new OptionsMenuItem (Main.GlobalAudio, menuFont, name, description, sliderCallback, defaultCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue, step, 2);
			item.IsDisabled = isDisabled;
            return item;
        }

		private OptionsMenuItem MenuItemOnAdjustableInt (float requiredCompletionRatio, string name, string description, SliderRatioCallback sliderCallback, SliderDefaultCallback defaultCallback, AdjustableFloat adjustableFloat, float step)
		{
			bool isDisabled = false;
			int completionPercent = (int)Math.Round (requiredCompletionRatio * 100);
			if (!overrideUnlockAll && completionPercent > (int)Math.Round (Main.CurrentSaveGame.highestMissionCompletionRatio * 100)) {
				isDisabled = true;
				description = string.Format (Strung.Get ("god_unlock"), completionPercent);
			}

			// Differs from the float helper only in the last constructor argument, 0 instead of 2.
			OptionsMenuItem item = new OptionsMenuItem (Main.GlobalAudio, menuFont, name, description, sliderCallback, defaultCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue, step, 0);
			item.IsDisabled = isDisabled;
			return item;
		}

        void DefaultSelected ()
        {
            MessageBoxScreen messageBox = new MessageBoxScreen (Strung.Get ("god_defaultareyousure"), Strung.Get ("menu_confirm"), Strung.Get ("menu_cancel"));
            // ApplyDefault runs only if the confirmation box is accepted.
            messageBox.Accepted += ApplyDefault;
            Main.AddScreen(messageBox, ControllingPlayer);
        }

        void ApplyDefault (object s, PlayerIndexEventArgs pIndex)
        {
			GameStats.DefaultPhysics ();
			// Each slider field is null-checked because an option exists only if its item was
			// built; each existing slider is then set to the value GameStats holds after the
			// reset.
			if (gravOption != null) gravOption.SetSliderValue (GameStats.Adjust_Grav_Factor.Value);
			if (collisionDamageOption != null) collisionDamageOption.SetSliderValue (GameStats.Adjust_CollisionDamage_Factor.Value);
			if (playerSpeedOption != null) playerSpeedOption.SetSliderValue (GameStats.Adjust_PlayerSpeed_Factor.Value);
			if (lifeBuildTimeOption != null) lifeBuildTimeOption.SetSliderValue (GameStats.Adjust_LifeCreationTime_Factor.Value);
			if (shipsSpeedOption != null) shipsSpeedOption.SetSliderValue (GameStats.Adjust_ShipSpeed_Factor.Value);
			if (lifeExtraShipsOption != null) lifeExtraShipsOption.SetSliderValue (GameStats.Adjust_ExtraShips_Factor.Value);
			if (lifeExtraTurretsOption != null) lifeExtraTurretsOption.SetSliderValue (GameStats.Adjust_ExtraTurrets_Factor.Value);
        }

        public void ApplySettingsAndDuck ()
        {
            // Only closes this screen, which leaves the pause menu that opened it underneath.
            ExitScreen ();
		}

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }
    }
}
