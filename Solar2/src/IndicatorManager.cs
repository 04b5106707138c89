/*
 * Pools Indicator objects for one World, hands them out through typed Add methods, and updates and
 * draws the active ones each frame. The pool starts with 30 indicators and grows by 10 whenever it
 * runs dry. A shared eased transition, switched by Toggle, is passed into every indicator's Update
 * as its interface alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
	public class IndicatorManager : PooledDepthContainer<Indicator>
	{
		public World world;

		private bool isVisible = false;
		/// <summary>
		/// Eased 0-to-1 value that Toggle drives, starting fully hidden.
		/// </summary>
		private EasedFloat transition = new EasedFloat( 0.2f, Ease.quadEaseOut );
		/// <summary>
		/// Static, so every indicator in every manager draws at the same scale.
		/// </summary>
		public static float InterfaceScale = 1.0f;
		private Vector2 interfaceCenterPos = Vector2.Zero;
		private Vector2 latestPlayerPos = Vector2.Zero;

		public IndicatorManager( World world )
		{
			this.world = world;

			Indicator[] indicators = new Indicator[30];
			for ( int i = 0; i < indicators.Length; i++ )
				indicators[i] = new Indicator( this );

			FillPool( indicators );

			transition.AbsoluteValue = 0.0f;
			transition.Value = 0.0f;
		}

		public static void SetViewport( Rectangle viewport )
		{
			// Scale is 0.8 of the camera zoom factor.
			InterfaceScale = WorldCamera.ZoomFactor * 0.8f;
		}

		/// <summary>
		/// Each call flips visibility and restarts the transition from the opposite end, so an
		/// interrupted fade jumps to its start value rather than reversing from where it was.
		/// </summary>
		public void Toggle()
		{
			if ( isVisible ) {
				isVisible = false;
				transition.AbsoluteValue = 1.0f;
				transition.Value = 0.0f;
			}
			else {
				isVisible = true;
				transition.AbsoluteValue = 0.0f;
				transition.Value = 1.0f;
			}
		}

		public void Update( float elapsed )
		{
			transition.Update( elapsed );

			if ( world.Player.Control != null )
				latestPlayerPos = world.Player.Control.position;

			interfaceCenterPos = world.Camera.CameraToScreen( latestPlayerPos );

			// Walks backwards because an indicator can return itself to the pool during its own
			// Update. If that takes it out of objects, the ones still to visit keep their indices.
			for ( int i = objects.Count - 1; i >= 0; i-- ) {
				objects[i].Update( elapsed, transition.Value );
			}
		}

		public Indicator AddSimpleIndicator( GameObject target, Color color, float scale, IndicatorTargetDestroyed targetDestroyedCallback )
		{
			Indicator indicator = GetFromPool();
			indicator.ActivateSimple( target, color, scale, targetDestroyedCallback );
			return indicator;
		}

		public Indicator AddSimpleIndicator( Vector2 targetPosition, Color color, float scale )
		{
			Indicator indicator = GetFromPool();
			indicator.ActivateSimple( targetPosition, color, scale );
			return indicator;
		}

		public Indicator AddMissionIndicator( GameObject target, Color color, float scale, int missionIconAnimIndex, IndicatorTargetDestroyed targetDestroyedCallback )
		{
			Indicator indicator = GetFromPool();
			indicator.ActivateMission( target, color, scale, missionIconAnimIndex, targetDestroyedCallback );
			return indicator;
		}

		public Indicator AddMissionIndicator( Vector2 targetPosition, Color color, float scale, int missionIconAnimIndex )
		{
			Indicator indicator = GetFromPool();
			indicator.ActivateMission( targetPosition, color, scale, missionIconAnimIndex );
			return indicator;
		}

		public Indicator AddBlackHoleIndicator( GameObject target )
		{
			Indicator indicator = GetFromPool();
			indicator.ActivateBlackHole( target );
			return indicator;
		}

		public Indicator AddSimpleDistanceIndicator( GameObject target, Color color, float scale, float arrowMaxDist, IndicatorTargetDestroyed targetDestroyedCallback )
		{
			Indicator indicator = GetFromPool();
			indicator.ActivateSimpleDistance( target, color, scale, arrowMaxDist, targetDestroyedCallback );
			return indicator;
		}

		public Indicator AddSimpleDistanceIndicator( Vector2 targetPosition, Color color, float scale, float arrowMaxDist )
		{
			Indicator indicator = GetFromPool();
			indicator.ActivateSimpleDistance( targetPosition, color, scale, arrowMaxDist );
			return indicator;
		}

		private Indicator GetFromPool()
		{
			// Grows the pool by 10 instead of failing when every indicator is in use.
			if ( IsPoolEmpty() ) {
				for ( int i = 0; i < 10; i++ )
					AddToPool( new Indicator( this ) );
			}

			return GetNewObject();
		}

		public override void Draw( SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet )
		{
			// Indicator positions are already in screen coordinates, so the batch uses the
			// identity matrix and no camera transform.
			spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.Identity );
			base.Draw( spriteBatch, spriteSheet );
			spriteBatch.End();
		}
	}
}
