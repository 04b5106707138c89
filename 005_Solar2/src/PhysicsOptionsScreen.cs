/*
 * Shows sliders for seven game-physics factors, each read from and written back to a GameStats
 * adjustable value. Each slider's callback sets its factor as soon as the slider moves, which is
 * why the back item only exits the screen. Each slider unlocks once the save's highest mission
 * completion ratio reaches that slider's threshold, unless the pause menu passed an override. A
 * default item asks for confirmation, resets all the physics and moves each slider to match.
 */
using System;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    class PhysicsOptionsScreen : OptionsScreen
    {
        OptionsMenuItem gravOption;
        OptionsMenuItem collisionDamageOption;
        OptionsMenuItem playerSpeedOption;
        OptionsMenuItem lifeBuildTimeOption;
        OptionsMenuItem shipsSpeedOption;
        OptionsMenuItem lifeExtraShipsOption;
        OptionsMenuItem lifeExtraTurretsOption;

        PauseMenuScreen pauseScreen;
        /// <summary>
        /// When true, every slider is enabled whatever mission progress the save holds.
        /// </summary>
        bool overrideUnlockAll;

        public PhysicsOptionsScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool overrideUnlockAll) :
            base(epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.overrideUnlockAll = overrideUnlockAll;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Runs before the sliders are built, because each one's lock check reads the save's
            // highest completion ratio.
            MissionData.UpdateHighestMissionCompletionRatio();

            // The back item only exits the screen. No separate apply step exists, because every
            // callback has already written its value.
            AddBackItem(ApplySettingsAndDuck, Strung.Get("menu_back"));
            AddHeader(Strung.Get("god_physics"));

            // The first argument is the completion ratio needed to unlock each slider, so gravity
            // unlocks at 20% and player speed at 70%.
            gravOption = MenuItemOnAdjustableFloat(0.2f, Strung.Get("god_gravfactor"), Strung.Get("god_gravfactor_description"), GravChangedCallback, GameStats.Adjust_Grav_Factor);
            collisionDamageOption = MenuItemOnAdjustableFloat(0.6f, Strung.Get("god_collisiondamage"), Strung.Get("god_collisiondamage_description"), CollisionDamageChangedCallback, GameStats.Adjust_CollisionDamage_Factor);
            playerSpeedOption = MenuItemOnAdjustableFloat(0.7f, Strung.Get("god_playerspeed"), Strung.Get("god_playerspeed_description"), PlayerSpeedChangedCallback, GameStats.Adjust_PlayerSpeed_Factor);
            lifeBuildTimeOption = MenuItemOnAdjustableFloat(0.3f, Strung.Get("god_lifebuild"), Strung.Get("god_lifebuild_description"), LifeBuildTimeChangedCallback, GameStats.Adjust_LifeCreationTime_Factor);
            shipsSpeedOption = MenuItemOnAdjustableFloat(0.4f, Strung.Get("god_shipspeed"), Strung.Get("god_shipspeed_description"), ShipsSpeedChangedCallback, GameStats.Adjust_ShipSpeed_Factor);
            // The ship and turret count sliders use whole-number steps, with 5% and 10% of their
            // range per step.
            lifeExtraShipsOption = MenuItemOnAdjustableInt(1.0f, Strung.Get("god_lifeships"), Strung.Get("god_lifeships_description"), LifeExtraShipsChangedCallback, GameStats.Adjust_ExtraShips_Factor, 0.05f);
            lifeExtraTurretsOption = MenuItemOnAdjustableInt(0.8f, Strung.Get("god_lifeturrets"), Strung.Get("god_lifeturrets_description"), LifeExtraTurretsChangedCallback, GameStats.Adjust_ExtraTurrets_Factor, 0.1f);

            // The display order follows these Add calls, not the order in which the items were
            // created above.
            options.Add(gravOption);
            options.Add(lifeBuildTimeOption);
            options.Add(shipsSpeedOption);
            options.Add(collisionDamageOption);
            options.Add(playerSpeedOption);
                        
            options.Add(lifeExtraTurretsOption);
            options.Add(lifeExtraShipsOption);

            options.Add(new StandardMenuItem(Main.GlobalAudio, DefaultSelected, menuFont, Strung.Get("god_default"), Strung.Get("god_default_description")));

            // Runs after every item has been added, so that the menu is built from the complete
            // list.
            InitMenu();
        }

        /// <summary>
        /// Builds a two-decimal slider with steps of 2.5% of its range. Percentages are rounded
        /// before they are compared, so with a 0.2 threshold a save at 0.19 (19 &lt; 20) stays
        /// locked and gets the unlock text with 20, while one at 0.2 unlocks.
        /// </summary>
        private OptionsMenuItem MenuItemOnAdjustableFloat(float requiredCompletionRatio, string name, string description, SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat)
        {
            bool isDisabled = false;

            int percent = (int)Math.Round(requiredCompletionRatio * 100f);
            if (!overrideUnlockAll && percent > (int)Math.Round(Main.CurrentSaveGame.highestMissionCompletionRatio * 100f))
            {
                isDisabled = true;
                description = string.Format(Strung.Get("god_unlock"), percent);
            }

            OptionsMenuItem menuItem = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description,
            sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue,
                SliderBox.StepFromRange(0.025f, adjustableFloat.MinValue, adjustableFloat.MaxValue), 2);
            menuItem.IsDisabled = isDisabled;

            return menuItem;
        }

        /// <summary>
        /// Works the same way as the float version, but with zero decimal places and a step ratio
        /// supplied by the caller.
        /// </summary>
        private OptionsMenuItem MenuItemOnAdjustableInt(float requiredCompletionRatio, string name, string description, SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat, float stepRatio)
        {
            bool isDisabled = false;

            int percent = (int)Math.Round(requiredCompletionRatio * 100f);
            if (!overrideUnlockAll && percent > (int)Math.Round(Main.CurrentSaveGame.highestMissionCompletionRatio * 100f))
            {
                isDisabled = true;
                description = string.Format(Strung.Get("god_unlock"), percent);
            }

            OptionsMenuItem menuItem = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description,
            sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue,
                SliderBox.StepFromRange(stepRatio, adjustableFloat.MinValue, adjustableFloat.MaxValue), 0);
            menuItem.IsDisabled = isDisabled;

            return menuItem;
        }

        /// <summary>
        /// Each change callback writes its slider's value straight into the matching GameStats
        /// factor.
        /// </summary>
        private void GravChangedCallback(float newValue)
        {
            GameStats.Adjust_Grav_Factor.Value = newValue;
        }

        private void CollisionDamageChangedCallback(float newValue)
        {
            GameStats.Adjust_CollisionDamage_Factor.Value = newValue;
        }

        private void CollisionVelocityChangedCallback(float newValue)
        {
        }

        private void PlayerSpeedChangedCallback(float newValue)
        {
            GameStats.Adjust_PlayerSpeed_Factor.Value = newValue;
        }

        private void LifeBuildTimeChangedCallback(float newValue)
        {
            GameStats.Adjust_LifeCreationTime_Factor.Value = newValue;
        }

        private void ShipsSpeedChangedCallback(float newValue)
        {
            GameStats.Adjust_ShipSpeed_Factor.Value = newValue;
        }

        private void LifeExtraShipsChangedCallback(float newValue)
        {
            GameStats.Adjust_ExtraShips_Factor.Value = newValue;
        }

        private void LifeExtraTurretsChangedCallback(float newValue)
        {
            GameStats.Adjust_ExtraTurrets_Factor.Value = newValue;
        }

        private void DefaultSelected()
        {
            MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("god_defaultareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            // Nothing is reset until the confirmation box is accepted. Cancelling leaves every
            // value as it was.
            messageBox.Accepted += ApplyDefault;
            Main.AddScreen(messageBox, ControllingPlayer);
        }

        /// <summary>
        /// Resets the physics through GameStats, then sets each slider from the reset values so the
        /// display matches them.
        /// </summary>
        private void ApplyDefault(object s, PlayerIndexEventArgs pIndex)
        {
            GameStats.DefaultPhysics();
            gravOption.SetSliderValue(GameStats.Adjust_Grav_Factor.Value);
            collisionDamageOption.SetSliderValue(GameStats.Adjust_CollisionDamage_Factor.Value);
            playerSpeedOption.SetSliderValue(GameStats.Adjust_PlayerSpeed_Factor.Value);
            lifeBuildTimeOption.SetSliderValue(GameStats.Adjust_LifeCreationTime_Factor.Value);
            shipsSpeedOption.SetSliderValue(GameStats.Adjust_ShipSpeed_Factor.Value);
            lifeExtraShipsOption.SetSliderValue(GameStats.Adjust_ExtraShips_Factor.Value);
            lifeExtraTurretsOption.SetSliderValue(GameStats.Adjust_ExtraTurrets_Factor.Value);
        }

        /// <summary>
        /// Only exits, because the values were applied when each slider moved.
        /// </summary>
        public void ApplySettingsAndDuck()
        {
            ExitScreen();
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }
    }
}
