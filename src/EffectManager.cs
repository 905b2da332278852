/*
 * Spawns named effect prefabs, either placed in the NGUI layer under the UI root or in the world,
 * and keeps two reusable touch markers. Reward effects start at a UI point, fly to a reward slot
 * of UIGameMain through MoveCurve, then play a hit effect where they land and destroy themselves.
 * The Play overloads load a resource asynchronously and carry position, scale, parent and callback
 * in EffectData to OnCompleted, which instantiates and places the effect. PrepareEffect must run
 * before PlayPicking, because PlayPicking uses the two marker instances it creates.
 */
using UnityEngine;
using System;

public class EffectManager : TMnSingleton<EffectManager> {
	/// <summary>
	/// Placement settings carried with a load request and read back in OnCompleted from the
	/// result's custom data.
	/// </summary>
	public class EffectData {
		public Vector3 pos;
		public Vector3 scale;
		public GameObject parent;
		public Action<GameObject> fnCompleted;

		public EffectData( Vector3 pos, Vector3 scale, GameObject parent, Action<GameObject> fnCompleted ) {
			this.pos = pos;
			this.scale = scale;
			this.parent = parent;
			this.fnCompleted = fnCompleted;
		}
	}

	/// <summary>
	/// Loads each named effect with no callback or custom data, so later Storage.Create calls by
	/// name can instantiate them synchronously.
	/// </summary>
	static public void LoadEffects() {
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_touch", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_touch2", null, null );

		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_getgold", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_getreward", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_getstat", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_getweight", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_ui_rewardhit", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_die", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_friend", null, null );
		Storage.Load( RscType.Effect, RscPathType.Resources, "fx_auto_revival", null, null );
	}

	static public GameObject PlayEffectToNGUI( Vector3 worldPos, string effectName ) {
		// Converts the world point into a local position under the UI root, which is valid only
		// because the clone is attached under that same root below.
		Vector3 pos = Util.GetWorldToUI( worldPos, TSingleton<UIManager>.Instance.uiRoot.transform, TSingleton<UIManager>.Instance.uiCamera.GetComponent<Camera>() );

		GameObject clone = Storage.Create( RscType.Effect, effectName );
		if( clone == null ) {
			return null;
		}

		Util.AttachTo( TSingleton<UIManager>.Instance.uiRoot.gameObject, clone );
		clone.transform.localPosition = pos;

		return clone;
	}

	/// <summary>
	/// Takes a position already in the UI root's local space, so it is used directly as the clone's
	/// localPosition.
	/// </summary>
	static public GameObject PlayRewardHit( Vector3 pos ) {
		GameObject clone = Storage.Create( RscType.Effect, "fx_ui_rewardhit" );
		if( clone == null ) {
			return null;
		}

		Util.AttachTo( TSingleton<UIManager>.Instance.uiRoot.gameObject, clone );
		clone.transform.localPosition = pos;

		return clone;
	}

	static public GameObject PlayGetWeight( Pawn pawn ) {
		GameObject clone = Storage.Create( RscType.Effect, "fx_getweight" );
		if( clone == null ) {
			return null;
		}

		// If the pawn has no mouth slot the already created clone is destroyed and null returned.
		var slotMouth = pawn.FindSlot( "slot_mouth" );
		if( slotMouth == null ) {
			UnityEngine.Object.Destroy( clone );
			return null;
		}

		Vector3 posFrom = Util.GetWorldToUI( slotMouth.transform.position, TSingleton<UIManager>.Instance.uiRoot.transform, TSingleton<UIManager>.Instance.uiCamera.GetComponent<Camera>() );
		Util.AttachTo( TSingleton<UIManager>.Instance.uiRoot.gameObject, clone );
		// If the main UI has no UIGameMain, the flight target stays at the UI root's origin.
		Vector3 posTo = Vector3.zero;

		var uiGameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
		if( uiGameMain != null ) {
			posTo = uiGameMain.slotRewardWeight.localPosition;
		}

		var moveCurve = clone.GetComponent<MoveCurve>();
		// On arrival the flying clone spawns a hit effect at its final local position and destroys
		// itself.
		moveCurve.Begin( posFrom, posTo, Vector3.one, delegate( GameObject self ) { 
			PlayRewardHit( self.transform.localPosition );
			UnityEngine.Object.Destroy( self );
		} );

		return clone;
	}

	static public GameObject PlayGetStat( Pawn pawn ) {
		GameObject clone = Storage.Create( RscType.Effect, "fx_getstat" );
		if( clone == null ) {
			return null;
		}

		Util.AttachTo( TSingleton<UIManager>.Instance.uiRoot.gameObject, clone );

		var uiGameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
		var posFrom = uiGameMain.slotRewardWeight.localPosition;
		var posTo = uiGameMain.slotRewardStat.localPosition;

		// The menu is opened before the flight starts if it is collapsed.
		if( uiGameMain.expandMenu == false ) {
			uiGameMain.OpenMenu();
		}

		var moveCurve = clone.GetComponent<MoveCurve>();
		moveCurve.Begin( posFrom, posTo, Vector3.one, delegate( GameObject self ) { 
			PlayRewardHit( self.transform.localPosition );
			UnityEngine.Object.Destroy( self );
		} );

		return clone;
	}

	static public GameObject PlayGetGold( Pawn pawn ) {
		GameObject clone = Storage.Create( RscType.Effect, "fx_getgold" );
		if( clone == null ) {
			return null;
		}

		Util.AttachTo( TSingleton<UIManager>.Instance.uiRoot.gameObject, clone );

		var uiGameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();
		// The flight starts at the weight slot, not at the pawn.
		var posFrom = uiGameMain.slotRewardWeight.localPosition;
		var posTo = uiGameMain.slotRewardGold.localPosition;

		var moveCurve = clone.GetComponent<MoveCurve>();
		moveCurve.Begin( posFrom, posTo, Vector3.one, delegate( GameObject self ) { 
			PlayRewardHit( self.transform.localPosition );
			UnityEngine.Object.Destroy( self );
		} );

		return clone;
	}

	static public GameObject PlayGetBiteGold( Pawn pawn ) {
		// A null pawn returns before any clone is created, so nothing needs destroying.
		if( pawn == null ) {
			return null;
		}

		GameObject clone = Storage.Create( RscType.Effect, "fx_getgold" );
		if( clone == null ) {
			return null;
		}

		Util.AttachTo( TSingleton<UIManager>.Instance.uiRoot.gameObject, clone );

		var uiGameMain = TSingleton<UIManager>.Instance.gameMain.GetComponent<UIGameMain>();

		var slotMouth = pawn.FindSlot( "slot_mouth" );
		if( slotMouth == null ) {
			UnityEngine.Object.Destroy( clone );
			return null;
		}

		Vector3 posFrom = Util.GetWorldToUI( slotMouth.transform.position, TSingleton<UIManager>.Instance.uiRoot.transform, TSingleton<UIManager>.Instance.uiCamera.GetComponent<Camera>() );
		var posTo = uiGameMain.slotRewardGold.localPosition;

		var moveCurve = clone.GetComponent<MoveCurve>();
		// This flight passes (100, 100, 1000) where the other reward flights pass Vector3.one.
		moveCurve.Begin( posFrom, posTo, new Vector3( 100, 100, 1000 ), delegate( GameObject self ) { 
			PlayRewardHit( self.transform.localPosition );
			UnityEngine.Object.Destroy( self );
		} );

		return clone;
	}

	static public void Play( string rscName, Vector3 pos, Vector3 scale, Action<GameObject> fnCompleted ) {
		EffectData data = new EffectData( pos, scale, null, fnCompleted );
		Storage.Load( RscType.Effect, RscPathType.Resources, rscName, new Action<Storage.Result>( OnCompleted ), data );
	}

	static public void Play( string rscName, GameObject parent, Action<GameObject> fnCompleted ) {
		// Parent-only overload: the effect is spawned at world origin with unit scale before being
		// attached.
		EffectData data = new EffectData( Vector3.zero, Vector3.one, parent, fnCompleted );
		Storage.Load( RscType.Effect, RscPathType.Resources, rscName, new Action<Storage.Result>( OnCompleted ), data );
	}

	static public void Play( string rscName, Vector3 pos, Vector3 scale, GameObject parent, Action<GameObject> fnCompleted = null ) {
		EffectData data = new EffectData( pos, scale, parent, fnCompleted );
		Storage.Load( RscType.Effect, RscPathType.Resources, rscName, new Action<Storage.Result>( OnCompleted ), data );
	}

	/// <summary>
	/// Reached only through the Play overloads, which always pass an EffectData, so data holds
	/// their position, scale, parent and callback.
	/// </summary>
	static void OnCompleted( Storage.Result result ) {
		EffectData data = result.customData as EffectData;

		GameObject go = Storage.Create( result.data.pathFilename );
		if( go == null ) {
			return;
		}

		// Position is applied as a world position before any parenting.
		go.transform.position = data.pos;
		go.transform.localScale = data.scale;

		if( data.parent != null ) {
			Util.AttachTo( data.parent.transform, go.transform );
		}

		// Unity calls Awake when the component is added, and ScaleParticles reads localScale.x
		// there, so the scale must already be set above or the particles would be sized with the
		// prefab's scale.
		go.AddComponent<ScaleParticles>();

		if( data.fnCompleted != null ) {
			data.fnCompleted( go );
		}
	}

	/// <summary>
	/// Single reused instances: one marker for touches on a target and one for touches on the
	/// ground.
	/// </summary>
	static private GameObject goPickingGround;
	static private GameObject goPickingTarget;

	static public void PrepareEffect() {
		goPickingGround = Storage.Create( RscType.Effect, "fx_touch" );
		goPickingTarget = Storage.Create( RscType.Effect, "fx_touch2" );

		DeactivePickingEffect();
	}

	static public void PlayPicking( Vector3 pos, Quaternion rot, GameObject parent = null ) {
		// A non-null parent selects the target marker; otherwise the ground marker is used.
		GameObject go = parent != null ? goPickingTarget : goPickingGround;

		// Both markers are hidden first so only one is visible at a time.
		DeactivePickingEffect();

		SetActivePickingEffect( go, true );
		go.transform.localPosition = pos;
		go.transform.localRotation = rot;
		go.transform.localScale = Vector3.one;

		Util.AttachTo( parent, go );
	}

	static void SetActivePickingEffect( GameObject go, bool active ) {
		if( go == null ) {
			return;
		}

		if( !active ) {
			// Detaching on hide stops the marker from following its last parent and from being
			// destroyed along with it.
			go.transform.parent = null;
		}

		go.SetActive( active );
	}

	static public void DeactivePickingEffect() {
		SetActivePickingEffect( goPickingGround, false );
		SetActivePickingEffect( goPickingTarget, false );
	}

	override public void Destory() {
		base.Destory();

		// Drops the static references so a later PrepareEffect creates fresh markers.
		goPickingGround = null;
		goPickingTarget = null;
	}
}
