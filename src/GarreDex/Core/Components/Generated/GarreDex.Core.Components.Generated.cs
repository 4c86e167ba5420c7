/*
 * Bridges a component type to an object run by the dotnow interpreter. Once InitializeProxy stores
 * the AppDomain and CLRInstance, each overridden method and each method with a Unity message name
 * looks up a same-named method on the interpreted type by reflection, caches the MethodBase in its
 * own field, and invokes it on the instance. A bool flag per method marks that a forward is in
 * progress, so a call that reaches the proxy again while the interpreted method runs does not
 * forward a second time. On such a call the inspector, hash, equality and string methods run the
 * base implementation, while the message-named methods just return. The message-named methods
 * forward only while the static LoadShallowAssets is true and an instance has been set, and
 * GetData and SetData never reach the interpreted object.
 */
namespace GarreDex.Core.Components.Generated {
	/// <summary>
	/// The binding attribute names DataComponentBase as the type this proxy stands in for, and the
	/// class both derives from it and implements ICLRProxy so it can carry an interpreted instance.
	/// </summary>
	[dotnow.GeneratedAttribute]
	[dotnow.CLRProxyBindingAttribute(typeof(global::GarreDex.Core.Components.DataComponentBase))]
	public class DataComponentBase_ProxyBinding : global::GarreDex.Core.Components.DataComponentBase, dotnow.Interop.ICLRProxy, global::GarreDex.Core.Components.IDataComponentBase_ProxyBinding {
#pragma warning disable 0067, 0649, 1591
		private dotnow.AppDomain appDomain;
		/// <summary>
		/// The interpreted object every call is forwarded to; it is null until InitializeProxy
		/// runs, and each method that checks it returns early while it is null.
		/// </summary>
		private dotnow.CLRInstance instance;

		private global::System.Reflection.MethodBase clrTarget_GetAssetReferences01;
		/// <summary>
		/// Each clrTarget_ field caches the MethodBase found by name on the interpreted type. Null
		/// means either not looked up yet or not found, so when the type has no such method the
		/// lookup by name is repeated on every call.
		/// </summary>
		private global::System.Reflection.MethodBase clrTarget_AfterDeserialization11;
		private global::System.Reflection.MethodBase clrTarget_OnInspectorClosed21;
		/// <summary>
		/// Each m_...IsCallFromInstance flag is true only while its method is being forwarded to
		/// the interpreted instance. It is cleared in a finally block, so an exception from the
		/// interpreted code does not leave it set and block later forwards.
		/// </summary>
		bool m_OnInspectorClosedIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnInspectorOpened31;
		bool m_OnInspectorOpenedIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_GetHashCode41;
		bool m_GetHashCodeIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_Equals51;
		bool m_EqualsIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_ToString61;
		bool m_ToStringIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_Awake71;
		bool m_AwakeIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_Start81;
		bool m_StartIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnEnable91;
		bool m_OnEnableIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnDisable101;
		bool m_OnDisableIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnDestroy111;
		bool m_OnDestroyIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_Update121;
		bool m_UpdateIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_LateUpdate131;
		bool m_LateUpdateIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_FixedUpdate141;
		bool m_FixedUpdateIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnGUI151;
		bool m_OnGUIIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnAnimatorIK161;
		bool m_OnAnimatorIKIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnAnimatorMove171;
		bool m_OnAnimatorMoveIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnApplicationFocus181;
		bool m_OnApplicationFocusIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnApplicationPause191;
		bool m_OnApplicationPauseIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnApplicationQuit201;
		bool m_OnApplicationQuitIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnAudioFilterRead211;
		bool m_OnAudioFilterReadIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnBecameInvisible221;
		bool m_OnBecameInvisibleIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnBecameVisible231;
		bool m_OnBecameVisibleIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnCollisionEnter241;
		bool m_OnCollisionEnterIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnCollisionStay251;
		bool m_OnCollisionStayIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnCollisionExit261;
		bool m_OnCollisionExitIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnTriggerEnter271;
		bool m_OnTriggerEnterIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnTriggerStay281;
		bool m_OnTriggerStayIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnTriggerExit291;
		bool m_OnTriggerExitIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnTriggerEnter2D301;
		bool m_OnTriggerEnter2DIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnTriggerStay2D311;
		bool m_OnTriggerStay2DIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnTriggerExit2D321;
		bool m_OnTriggerExit2DIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnCollisionEnter2D331;
		bool m_OnCollisionEnter2DIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnCollisionStay2D341;
		bool m_OnCollisionStay2DIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnCollisionExit2D351;
		bool m_OnCollisionExit2DIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnControllerColliderHit361;
		bool m_OnControllerColliderHitIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnMouseDown371;
		bool m_OnMouseDownIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnMouseUp381;
		bool m_OnMouseUpIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnMouseDrag391;
		bool m_OnMouseDragIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnMouseExit401;
		bool m_OnMouseExitIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnMouseOver411;
		bool m_OnMouseOverIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnPreCull421;
		bool m_OnPreCullIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnPreRender431;
		bool m_OnPreRenderIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnRenderImage441;
		bool m_OnRenderImageIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnRenderObject451;
		bool m_OnRenderObjectIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnWillRenderObject461;
		bool m_OnWillRenderObjectIsCallFromInstance;
		private global::System.Reflection.MethodBase clrTarget_OnPostRender471;
		bool m_OnPostRenderIsCallFromInstance;
#pragma warning restore 0067, 0649, 1591

		/// <summary>
		/// Instance and ObjectInstance return the same stored field, once typed as CLRInstance and
		/// once as object.
		/// </summary>
		public dotnow.CLRInstance Instance { get { return instance; } }
		public object ObjectInstance { get { return instance; } }
		/// <summary>
		/// Reads the type straight from the stored instance, so reading it before InitializeProxy
		/// throws NullReferenceException.
		/// </summary>
		public global::System.Type GetInstanceType { get { return instance.Type; } }

		/// <summary>
		/// Empty data type that GetData hands out; it adds no fields of its own to DataBase.
		/// </summary>
		public class Data : global::GarreDex.Core.Components.DataComponentBase.DataBase {
			/// <summary>
			/// return default for a List&lt;string&gt; yields null, so callers receive null rather
			/// than an empty list.
			/// </summary>
			public override global::System.Collections.Generic.List<string> GetAssetReferences() {
				return default;
			}
		}

		/// <summary>
		/// Builds a new Data on each call and reads nothing from the interpreted instance, so two
		/// calls never return the same object.
		/// </summary>
		public override global::GarreDex.Core.Components.DataComponentBase.DataBase GetData() {
			return new DataComponentBase_ProxyBinding.Data();
		}

		/// <summary>
		/// The data passed in is ignored; nothing is stored or passed on to the interpreted
		/// instance.
		/// </summary>
		public override void SetData(global::GarreDex.Core.Components.DataComponentBase.DataBase data) {
		}

		/// <summary>
		/// Must run before forwarding can happen; until then instance is null. The cached
		/// MethodBase fields are not cleared here, so calling it again with an instance of another
		/// type keeps any methods already found on the first type.
		/// </summary>
		public void InitializeProxy(dotnow.AppDomain domain, dotnow.CLRInstance instance) {
			appDomain = domain;
			this.instance = instance;
		}

		/// <summary>
		/// Forwards with no re-entry flag and no base fallback: if the interpreted type has no
		/// AfterDeserialization, nothing runs at all.
		/// </summary>
		public override void AfterDeserialization() {
			if (instance == null)
				return;

			if (clrTarget_AfterDeserialization11 == null) {
				clrTarget_AfterDeserialization11 = ((System.Type)instance.Type).GetMethod("AfterDeserialization");
			}
			if (clrTarget_AfterDeserialization11 == null)
				return;
			// The invoke result is discarded, and an exception from the invoked method propagates
			// out of this method.
			clrTarget_AfterDeserialization11.Invoke(instance, new object[]{});
		}

		/// <summary>
		/// Runs the interpreted OnInspectorClosed when one exists and no forward of it is already
		/// running; otherwise runs the base implementation.
		/// </summary>
		public override void OnInspectorClosed() {
			if (instance == null)
				return;

			if (clrTarget_OnInspectorClosed21 == null) {
				clrTarget_OnInspectorClosed21 = ((System.Type)instance.Type).GetMethod("OnInspectorClosed");
			}
			// Example: while the interpreted method runs, a call that comes back here finds the
			// flag true, clears it and runs DataComponentBase's version, so control returns to the
			// interpreted code instead of looping. Because this path clears the flag, a second
			// such call during the same forward would be forwarded again.
			if (clrTarget_OnInspectorClosed21 == null || m_OnInspectorClosedIsCallFromInstance) {
				m_OnInspectorClosedIsCallFromInstance = false;
				base.OnInspectorClosed();
				return;
			}
			// Set before Invoke so any re-entrant call sees it; the finally clears it whether
			// Invoke returns or throws.
			m_OnInspectorClosedIsCallFromInstance = true;
			try { 
				clrTarget_OnInspectorClosed21.Invoke(instance, new object[]{});
			} finally {
				m_OnInspectorClosedIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same routing as OnInspectorClosed: the interpreted method when present and not
		/// re-entered, otherwise the base method.
		/// </summary>
		public override void OnInspectorOpened() {
			if (instance == null)
				return;

			if (clrTarget_OnInspectorOpened31 == null) {
				clrTarget_OnInspectorOpened31 = ((System.Type)instance.Type).GetMethod("OnInspectorOpened");
			}
			if (clrTarget_OnInspectorOpened31 == null || m_OnInspectorOpenedIsCallFromInstance) {
				m_OnInspectorOpenedIsCallFromInstance = false;
				base.OnInspectorOpened();
				return;
			}
			m_OnInspectorOpenedIsCallFromInstance = true;
			try { 
				clrTarget_OnInspectorOpened31.Invoke(instance, new object[]{});
			} finally {
				m_OnInspectorOpenedIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Has no instance check, so InitializeProxy must have run before this is called.
		/// </summary>
		public override int GetHashCode() {

			if (clrTarget_GetHashCode41 == null) {
				clrTarget_GetHashCode41 = ((System.Type)instance.Type).GetMethod("GetHashCode");
			}
			// A missing interpreted GetHashCode or a re-entrant call falls back to the base class
			// hash.
			if (clrTarget_GetHashCode41 == null || m_GetHashCodeIsCallFromInstance) {
				m_GetHashCodeIsCallFromInstance = false;
				return base.GetHashCode();
			}
			m_GetHashCodeIsCallFromInstance = true;
			try { 
				// The object returned by Invoke is unboxed with an int cast, which needs the
				// interpreted method to return a boxed int.
				return (int)clrTarget_GetHashCode41.Invoke(instance, new object[]{});
			} finally {
				m_GetHashCodeIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// other is passed through unchanged as the single argument; with no interpreted Equals, or
		/// on re-entry, the base class's Equals decides.
		/// </summary>
		public override bool Equals(object other) {

			if (clrTarget_Equals51 == null) {
				clrTarget_Equals51 = ((System.Type)instance.Type).GetMethod("Equals");
			}
			if (clrTarget_Equals51 == null || m_EqualsIsCallFromInstance) {
				m_EqualsIsCallFromInstance = false;
				return base.Equals(other);
			}
			m_EqualsIsCallFromInstance = true;
			try { 
				// The invoke result is unboxed with a bool cast, so the interpreted method must
				// return a boxed bool.
				return (bool)clrTarget_Equals51.Invoke(instance, new object[]{other});
			} finally {
				m_EqualsIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Also has no instance check; a null returned by the interpreted ToString passes through
		/// the string cast as null.
		/// </summary>
		public override string ToString() {

			if (clrTarget_ToString61 == null) {
				clrTarget_ToString61 = ((System.Type)instance.Type).GetMethod("ToString");
			}
			if (clrTarget_ToString61 == null || m_ToStringIsCallFromInstance) {
				m_ToStringIsCallFromInstance = false;
				return base.ToString();
			}
			m_ToStringIsCallFromInstance = true;
			try { 
				return (string)clrTarget_ToString61.Invoke(instance, new object[]{});
			} finally {
				m_ToStringIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// This and every method after it carries a Unity message name and follows one pattern: do
		/// nothing unless LoadShallowAssets is true and an instance is set, find and cache the
		/// interpreted method, then invoke it with its parameters boxed into an object array.
		/// </summary>
		public virtual void Awake() {
			// LoadShallowAssets is a static on DataComponentBase, so switching it off stops
			// forwarding for every proxy instance at once, starting with the next call of each
			// method.
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			// Checked after the static flag, so neither check caches anything; a call made before
			// InitializeProxy leaves the field null for a later lookup.
			if (instance == null)
				return;

			if (clrTarget_Awake71 == null) {
				clrTarget_Awake71 = ((System.Type)instance.Type).GetMethod("Awake");
			}
			// A re-entrant call returns without running anything, unlike the inspector methods,
			// which fall back to base.
			if (clrTarget_Awake71 == null || m_AwakeIsCallFromInstance) {
				return;
			}
			m_AwakeIsCallFromInstance = true;
			try { 
				clrTarget_Awake71.Invoke(instance, new object[]{});
			} finally {
				m_AwakeIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same guards as Awake; if LoadShallowAssets is false when this is called, the interpreted
		/// Start is skipped for that call and nothing here runs it later.
		/// </summary>
		public virtual void Start() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_Start81 == null) {
				clrTarget_Start81 = ((System.Type)instance.Type).GetMethod("Start");
			}
			if (clrTarget_Start81 == null || m_StartIsCallFromInstance) {
				return;
			}
			m_StartIsCallFromInstance = true;
			try { 
				clrTarget_Start81.Invoke(instance, new object[]{});
			} finally {
				m_StartIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Each call repeats the static check, so an OnEnable forwarded while LoadShallowAssets is
		/// true can be followed by an OnDisable that is skipped because the flag was switched off
		/// in between.
		/// </summary>
		public virtual void OnEnable() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnEnable91 == null) {
				clrTarget_OnEnable91 = ((System.Type)instance.Type).GetMethod("OnEnable");
			}
			if (clrTarget_OnEnable91 == null || m_OnEnableIsCallFromInstance) {
				return;
			}
			m_OnEnableIsCallFromInstance = true;
			try { 
				clrTarget_OnEnable91.Invoke(instance, new object[]{});
			} finally {
				m_OnEnableIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Forwards OnDisable only when the static flag and the instance are both set at the moment
		/// of the call.
		/// </summary>
		public virtual void OnDisable() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnDisable101 == null) {
				clrTarget_OnDisable101 = ((System.Type)instance.Type).GetMethod("OnDisable");
			}
			if (clrTarget_OnDisable101 == null || m_OnDisableIsCallFromInstance) {
				return;
			}
			m_OnDisableIsCallFromInstance = true;
			try { 
				clrTarget_OnDisable101.Invoke(instance, new object[]{});
			} finally {
				m_OnDisableIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// If instance is still null the method returns before the lookup, so no MethodBase is
		/// cached.
		/// </summary>
		public virtual void OnDestroy() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnDestroy111 == null) {
				clrTarget_OnDestroy111 = ((System.Type)instance.Type).GetMethod("OnDestroy");
			}
			if (clrTarget_OnDestroy111 == null || m_OnDestroyIsCallFromInstance) {
				return;
			}
			m_OnDestroyIsCallFromInstance = true;
			try { 
				clrTarget_OnDestroy111.Invoke(instance, new object[]{});
			} finally {
				m_OnDestroyIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// After the first call that finds Update, only the cached MethodBase is used; a type
		/// without Update repeats the by-name lookup on every call because the field stays null.
		/// </summary>
		public virtual void Update() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_Update121 == null) {
				clrTarget_Update121 = ((System.Type)instance.Type).GetMethod("Update");
			}
			if (clrTarget_Update121 == null || m_UpdateIsCallFromInstance) {
				return;
			}
			m_UpdateIsCallFromInstance = true;
			try { 
				clrTarget_Update121.Invoke(instance, new object[]{});
			} finally {
				m_UpdateIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same pattern as Update, with its own cache field and flag, so a re-entrant LateUpdate
		/// does not affect Update's flag.
		/// </summary>
		public virtual void LateUpdate() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_LateUpdate131 == null) {
				clrTarget_LateUpdate131 = ((System.Type)instance.Type).GetMethod("LateUpdate");
			}
			if (clrTarget_LateUpdate131 == null || m_LateUpdateIsCallFromInstance) {
				return;
			}
			m_LateUpdateIsCallFromInstance = true;
			try { 
				clrTarget_LateUpdate131.Invoke(instance, new object[]{});
			} finally {
				m_LateUpdateIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same guard order as Update: static flag, instance, lookup, re-entry flag, then invoke
		/// with an empty argument array.
		/// </summary>
		public virtual void FixedUpdate() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_FixedUpdate141 == null) {
				clrTarget_FixedUpdate141 = ((System.Type)instance.Type).GetMethod("FixedUpdate");
			}
			if (clrTarget_FixedUpdate141 == null || m_FixedUpdateIsCallFromInstance) {
				return;
			}
			m_FixedUpdateIsCallFromInstance = true;
			try { 
				clrTarget_FixedUpdate141.Invoke(instance, new object[]{});
			} finally {
				m_FixedUpdateIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Forwards with no arguments; each call repeats the guards before invoking.
		/// </summary>
		public virtual void OnGUI() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnGUI151 == null) {
				clrTarget_OnGUI151 = ((System.Type)instance.Type).GetMethod("OnGUI");
			}
			if (clrTarget_OnGUI151 == null || m_OnGUIIsCallFromInstance) {
				return;
			}
			m_OnGUIIsCallFromInstance = true;
			try { 
				clrTarget_OnGUI151.Invoke(instance, new object[]{});
			} finally {
				m_OnGUIIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// layerIndex is boxed into the argument array; for example a call with 2 invokes the
		/// interpreted method with new object[]{2}.
		/// </summary>
		public virtual void OnAnimatorIK(int layerIndex) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnAnimatorIK161 == null) {
				clrTarget_OnAnimatorIK161 = ((System.Type)instance.Type).GetMethod("OnAnimatorIK");
			}
			if (clrTarget_OnAnimatorIK161 == null || m_OnAnimatorIKIsCallFromInstance) {
				return;
			}
			m_OnAnimatorIKIsCallFromInstance = true;
			try { 
				clrTarget_OnAnimatorIK161.Invoke(instance, new object[]{layerIndex});
			} finally {
				m_OnAnimatorIKIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Takes no parameters and forwards with an empty argument array, like the other
		/// parameterless messages.
		/// </summary>
		public virtual void OnAnimatorMove() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnAnimatorMove171 == null) {
				clrTarget_OnAnimatorMove171 = ((System.Type)instance.Type).GetMethod("OnAnimatorMove");
			}
			if (clrTarget_OnAnimatorMove171 == null || m_OnAnimatorMoveIsCallFromInstance) {
				return;
			}
			m_OnAnimatorMoveIsCallFromInstance = true;
			try { 
				clrTarget_OnAnimatorMove171.Invoke(instance, new object[]{});
			} finally {
				m_OnAnimatorMoveIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// focus is boxed as a bool and passed as the only argument.
		/// </summary>
		public virtual void OnApplicationFocus(bool focus) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnApplicationFocus181 == null) {
				clrTarget_OnApplicationFocus181 = ((System.Type)instance.Type).GetMethod("OnApplicationFocus");
			}
			if (clrTarget_OnApplicationFocus181 == null || m_OnApplicationFocusIsCallFromInstance) {
				return;
			}
			m_OnApplicationFocusIsCallFromInstance = true;
			try { 
				clrTarget_OnApplicationFocus181.Invoke(instance, new object[]{focus});
			} finally {
				m_OnApplicationFocusIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// pause is boxed as a bool and passed as the only argument, the same way
		/// OnApplicationFocus passes focus.
		/// </summary>
		public virtual void OnApplicationPause(bool pause) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnApplicationPause191 == null) {
				clrTarget_OnApplicationPause191 = ((System.Type)instance.Type).GetMethod("OnApplicationPause");
			}
			if (clrTarget_OnApplicationPause191 == null || m_OnApplicationPauseIsCallFromInstance) {
				return;
			}
			m_OnApplicationPauseIsCallFromInstance = true;
			try { 
				clrTarget_OnApplicationPause191.Invoke(instance, new object[]{pause});
			} finally {
				m_OnApplicationPauseIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Like every message-named method, this skips the call entirely if LoadShallowAssets is
		/// false at that moment.
		/// </summary>
		public virtual void OnApplicationQuit() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnApplicationQuit201 == null) {
				clrTarget_OnApplicationQuit201 = ((System.Type)instance.Type).GetMethod("OnApplicationQuit");
			}
			if (clrTarget_OnApplicationQuit201 == null || m_OnApplicationQuitIsCallFromInstance) {
				return;
			}
			m_OnApplicationQuitIsCallFromInstance = true;
			try { 
				clrTarget_OnApplicationQuit201.Invoke(instance, new object[]{});
			} finally {
				m_OnApplicationQuitIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// data is placed in the argument array as the same array reference, so writes the
		/// interpreted method makes to its elements are visible to the caller after Invoke returns;
		/// channels is boxed.
		/// </summary>
		public virtual void OnAudioFilterRead(float[] data, int channels) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnAudioFilterRead211 == null) {
				clrTarget_OnAudioFilterRead211 = ((System.Type)instance.Type).GetMethod("OnAudioFilterRead");
			}
			if (clrTarget_OnAudioFilterRead211 == null || m_OnAudioFilterReadIsCallFromInstance) {
				return;
			}
			m_OnAudioFilterReadIsCallFromInstance = true;
			try { 
				clrTarget_OnAudioFilterRead211.Invoke(instance, new object[]{data, channels});
			} finally {
				m_OnAudioFilterReadIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Parameterless forward; its flag is separate from OnBecameVisible's, so the two do not
		/// block each other.
		/// </summary>
		public virtual void OnBecameInvisible() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnBecameInvisible221 == null) {
				clrTarget_OnBecameInvisible221 = ((System.Type)instance.Type).GetMethod("OnBecameInvisible");
			}
			if (clrTarget_OnBecameInvisible221 == null || m_OnBecameInvisibleIsCallFromInstance) {
				return;
			}
			m_OnBecameInvisibleIsCallFromInstance = true;
			try { 
				clrTarget_OnBecameInvisible221.Invoke(instance, new object[]{});
			} finally {
				m_OnBecameInvisibleIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same pattern as OnBecameInvisible, using its own cached MethodBase.
		/// </summary>
		public virtual void OnBecameVisible() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnBecameVisible231 == null) {
				clrTarget_OnBecameVisible231 = ((System.Type)instance.Type).GetMethod("OnBecameVisible");
			}
			if (clrTarget_OnBecameVisible231 == null || m_OnBecameVisibleIsCallFromInstance) {
				return;
			}
			m_OnBecameVisibleIsCallFromInstance = true;
			try { 
				clrTarget_OnBecameVisible231.Invoke(instance, new object[]{});
			} finally {
				m_OnBecameVisibleIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// The Collision argument goes into the array as the same reference it arrived as, null
		/// included.
		/// </summary>
		public virtual void OnCollisionEnter(global::UnityEngine.Collision collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnCollisionEnter241 == null) {
				clrTarget_OnCollisionEnter241 = ((System.Type)instance.Type).GetMethod("OnCollisionEnter");
			}
			if (clrTarget_OnCollisionEnter241 == null || m_OnCollisionEnterIsCallFromInstance) {
				return;
			}
			m_OnCollisionEnterIsCallFromInstance = true;
			try { 
				clrTarget_OnCollisionEnter241.Invoke(instance, new object[]{collision});
			} finally {
				m_OnCollisionEnterIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same as OnCollisionEnter, with separate cache and flag fields so the two never share a
		/// lookup.
		/// </summary>
		public virtual void OnCollisionStay(global::UnityEngine.Collision collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnCollisionStay251 == null) {
				clrTarget_OnCollisionStay251 = ((System.Type)instance.Type).GetMethod("OnCollisionStay");
			}
			if (clrTarget_OnCollisionStay251 == null || m_OnCollisionStayIsCallFromInstance) {
				return;
			}
			m_OnCollisionStayIsCallFromInstance = true;
			try { 
				clrTarget_OnCollisionStay251.Invoke(instance, new object[]{collision});
			} finally {
				m_OnCollisionStayIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Forwards the Collision reference as the single argument when both guards pass.
		/// </summary>
		public virtual void OnCollisionExit(global::UnityEngine.Collision collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnCollisionExit261 == null) {
				clrTarget_OnCollisionExit261 = ((System.Type)instance.Type).GetMethod("OnCollisionExit");
			}
			if (clrTarget_OnCollisionExit261 == null || m_OnCollisionExitIsCallFromInstance) {
				return;
			}
			m_OnCollisionExitIsCallFromInstance = true;
			try { 
				clrTarget_OnCollisionExit261.Invoke(instance, new object[]{collision});
			} finally {
				m_OnCollisionExitIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// The Collider goes into the array unchanged as the only argument.
		/// </summary>
		public virtual void OnTriggerEnter(global::UnityEngine.Collider other) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnTriggerEnter271 == null) {
				clrTarget_OnTriggerEnter271 = ((System.Type)instance.Type).GetMethod("OnTriggerEnter");
			}
			if (clrTarget_OnTriggerEnter271 == null || m_OnTriggerEnterIsCallFromInstance) {
				return;
			}
			m_OnTriggerEnterIsCallFromInstance = true;
			try { 
				clrTarget_OnTriggerEnter271.Invoke(instance, new object[]{other});
			} finally {
				m_OnTriggerEnterIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same as OnTriggerEnter, with its own cache field and re-entry flag.
		/// </summary>
		public virtual void OnTriggerStay(global::UnityEngine.Collider other) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnTriggerStay281 == null) {
				clrTarget_OnTriggerStay281 = ((System.Type)instance.Type).GetMethod("OnTriggerStay");
			}
			if (clrTarget_OnTriggerStay281 == null || m_OnTriggerStayIsCallFromInstance) {
				return;
			}
			m_OnTriggerStayIsCallFromInstance = true;
			try { 
				clrTarget_OnTriggerStay281.Invoke(instance, new object[]{other});
			} finally {
				m_OnTriggerStayIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Forwards the Collider argument when both guards pass and no forward of this method is
		/// already running.
		/// </summary>
		public virtual void OnTriggerExit(global::UnityEngine.Collider other) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnTriggerExit291 == null) {
				clrTarget_OnTriggerExit291 = ((System.Type)instance.Type).GetMethod("OnTriggerExit");
			}
			if (clrTarget_OnTriggerExit291 == null || m_OnTriggerExitIsCallFromInstance) {
				return;
			}
			m_OnTriggerExitIsCallFromInstance = true;
			try { 
				clrTarget_OnTriggerExit291.Invoke(instance, new object[]{other});
			} finally {
				m_OnTriggerExitIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// The 2D variants pass a Collider2D; the parameter is named collision but is the trigger's
		/// collider.
		/// </summary>
		public virtual void OnTriggerEnter2D(global::UnityEngine.Collider2D collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnTriggerEnter2D301 == null) {
				clrTarget_OnTriggerEnter2D301 = ((System.Type)instance.Type).GetMethod("OnTriggerEnter2D");
			}
			if (clrTarget_OnTriggerEnter2D301 == null || m_OnTriggerEnter2DIsCallFromInstance) {
				return;
			}
			m_OnTriggerEnter2DIsCallFromInstance = true;
			try { 
				clrTarget_OnTriggerEnter2D301.Invoke(instance, new object[]{collision});
			} finally {
				m_OnTriggerEnter2DIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same as OnTriggerEnter2D, with separate cache and flag fields.
		/// </summary>
		public virtual void OnTriggerStay2D(global::UnityEngine.Collider2D collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnTriggerStay2D311 == null) {
				clrTarget_OnTriggerStay2D311 = ((System.Type)instance.Type).GetMethod("OnTriggerStay2D");
			}
			if (clrTarget_OnTriggerStay2D311 == null || m_OnTriggerStay2DIsCallFromInstance) {
				return;
			}
			m_OnTriggerStay2DIsCallFromInstance = true;
			try { 
				clrTarget_OnTriggerStay2D311.Invoke(instance, new object[]{collision});
			} finally {
				m_OnTriggerStay2DIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Forwards the Collider2D argument under the same guards as the other trigger methods.
		/// </summary>
		public virtual void OnTriggerExit2D(global::UnityEngine.Collider2D collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnTriggerExit2D321 == null) {
				clrTarget_OnTriggerExit2D321 = ((System.Type)instance.Type).GetMethod("OnTriggerExit2D");
			}
			if (clrTarget_OnTriggerExit2D321 == null || m_OnTriggerExit2DIsCallFromInstance) {
				return;
			}
			m_OnTriggerExit2DIsCallFromInstance = true;
			try { 
				clrTarget_OnTriggerExit2D321.Invoke(instance, new object[]{collision});
			} finally {
				m_OnTriggerExit2DIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Passes the Collision2D reference unchanged as the only argument.
		/// </summary>
		public virtual void OnCollisionEnter2D(global::UnityEngine.Collision2D collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnCollisionEnter2D331 == null) {
				clrTarget_OnCollisionEnter2D331 = ((System.Type)instance.Type).GetMethod("OnCollisionEnter2D");
			}
			if (clrTarget_OnCollisionEnter2D331 == null || m_OnCollisionEnter2DIsCallFromInstance) {
				return;
			}
			m_OnCollisionEnter2DIsCallFromInstance = true;
			try { 
				clrTarget_OnCollisionEnter2D331.Invoke(instance, new object[]{collision});
			} finally {
				m_OnCollisionEnter2DIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same pattern as OnCollisionEnter2D, with its own cache and flag.
		/// </summary>
		public virtual void OnCollisionStay2D(global::UnityEngine.Collision2D collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnCollisionStay2D341 == null) {
				clrTarget_OnCollisionStay2D341 = ((System.Type)instance.Type).GetMethod("OnCollisionStay2D");
			}
			if (clrTarget_OnCollisionStay2D341 == null || m_OnCollisionStay2DIsCallFromInstance) {
				return;
			}
			m_OnCollisionStay2DIsCallFromInstance = true;
			try { 
				clrTarget_OnCollisionStay2D341.Invoke(instance, new object[]{collision});
			} finally {
				m_OnCollisionStay2DIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Forwards the Collision2D argument when the static flag is on and an instance is set.
		/// </summary>
		public virtual void OnCollisionExit2D(global::UnityEngine.Collision2D collision) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnCollisionExit2D351 == null) {
				clrTarget_OnCollisionExit2D351 = ((System.Type)instance.Type).GetMethod("OnCollisionExit2D");
			}
			if (clrTarget_OnCollisionExit2D351 == null || m_OnCollisionExit2DIsCallFromInstance) {
				return;
			}
			m_OnCollisionExit2DIsCallFromInstance = true;
			try { 
				clrTarget_OnCollisionExit2D351.Invoke(instance, new object[]{collision});
			} finally {
				m_OnCollisionExit2DIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// The hit argument is placed in the array as the only element and passed to the
		/// interpreted method.
		/// </summary>
		public virtual void OnControllerColliderHit(global::UnityEngine.ControllerColliderHit hit) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnControllerColliderHit361 == null) {
				clrTarget_OnControllerColliderHit361 = ((System.Type)instance.Type).GetMethod("OnControllerColliderHit");
			}
			if (clrTarget_OnControllerColliderHit361 == null || m_OnControllerColliderHitIsCallFromInstance) {
				return;
			}
			m_OnControllerColliderHitIsCallFromInstance = true;
			try { 
				clrTarget_OnControllerColliderHit361.Invoke(instance, new object[]{hit});
			} finally {
				m_OnControllerColliderHitIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// The mouse methods take no parameters and each keeps its own cache and flag, so a forward
		/// of one does not stop the others.
		/// </summary>
		public virtual void OnMouseDown() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnMouseDown371 == null) {
				clrTarget_OnMouseDown371 = ((System.Type)instance.Type).GetMethod("OnMouseDown");
			}
			if (clrTarget_OnMouseDown371 == null || m_OnMouseDownIsCallFromInstance) {
				return;
			}
			m_OnMouseDownIsCallFromInstance = true;
			try { 
				clrTarget_OnMouseDown371.Invoke(instance, new object[]{});
			} finally {
				m_OnMouseDownIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same pattern as OnMouseDown.
		/// </summary>
		public virtual void OnMouseUp() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnMouseUp381 == null) {
				clrTarget_OnMouseUp381 = ((System.Type)instance.Type).GetMethod("OnMouseUp");
			}
			if (clrTarget_OnMouseUp381 == null || m_OnMouseUpIsCallFromInstance) {
				return;
			}
			m_OnMouseUpIsCallFromInstance = true;
			try { 
				clrTarget_OnMouseUp381.Invoke(instance, new object[]{});
			} finally {
				m_OnMouseUpIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Parameterless forward guarded by the static flag and the instance check.
		/// </summary>
		public virtual void OnMouseDrag() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnMouseDrag391 == null) {
				clrTarget_OnMouseDrag391 = ((System.Type)instance.Type).GetMethod("OnMouseDrag");
			}
			if (clrTarget_OnMouseDrag391 == null || m_OnMouseDragIsCallFromInstance) {
				return;
			}
			m_OnMouseDragIsCallFromInstance = true;
			try { 
				clrTarget_OnMouseDrag391.Invoke(instance, new object[]{});
			} finally {
				m_OnMouseDragIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same pattern as the other mouse methods.
		/// </summary>
		public virtual void OnMouseExit() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnMouseExit401 == null) {
				clrTarget_OnMouseExit401 = ((System.Type)instance.Type).GetMethod("OnMouseExit");
			}
			if (clrTarget_OnMouseExit401 == null || m_OnMouseExitIsCallFromInstance) {
				return;
			}
			m_OnMouseExitIsCallFromInstance = true;
			try { 
				clrTarget_OnMouseExit401.Invoke(instance, new object[]{});
			} finally {
				m_OnMouseExitIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Parameterless forward; the re-entry flag is cleared in finally even if the interpreted
		/// method throws.
		/// </summary>
		public virtual void OnMouseOver() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnMouseOver411 == null) {
				clrTarget_OnMouseOver411 = ((System.Type)instance.Type).GetMethod("OnMouseOver");
			}
			if (clrTarget_OnMouseOver411 == null || m_OnMouseOverIsCallFromInstance) {
				return;
			}
			m_OnMouseOverIsCallFromInstance = true;
			try { 
				clrTarget_OnMouseOver411.Invoke(instance, new object[]{});
			} finally {
				m_OnMouseOverIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Parameterless forward, guarded and cached like the other render methods that follow.
		/// </summary>
		public virtual void OnPreCull() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnPreCull421 == null) {
				clrTarget_OnPreCull421 = ((System.Type)instance.Type).GetMethod("OnPreCull");
			}
			if (clrTarget_OnPreCull421 == null || m_OnPreCullIsCallFromInstance) {
				return;
			}
			m_OnPreCullIsCallFromInstance = true;
			try { 
				clrTarget_OnPreCull421.Invoke(instance, new object[]{});
			} finally {
				m_OnPreCullIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same guards and caching as OnPreCull.
		/// </summary>
		public virtual void OnPreRender() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnPreRender431 == null) {
				clrTarget_OnPreRender431 = ((System.Type)instance.Type).GetMethod("OnPreRender");
			}
			if (clrTarget_OnPreRender431 == null || m_OnPreRenderIsCallFromInstance) {
				return;
			}
			m_OnPreRenderIsCallFromInstance = true;
			try { 
				clrTarget_OnPreRender431.Invoke(instance, new object[]{});
			} finally {
				m_OnPreRenderIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Both textures are passed in order, source then destination; the lookup is by name only,
		/// so the argument count is not checked before Invoke.
		/// </summary>
		public virtual void OnRenderImage(global::UnityEngine.RenderTexture source, global::UnityEngine.RenderTexture destination) {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnRenderImage441 == null) {
				clrTarget_OnRenderImage441 = ((System.Type)instance.Type).GetMethod("OnRenderImage");
			}
			if (clrTarget_OnRenderImage441 == null || m_OnRenderImageIsCallFromInstance) {
				return;
			}
			m_OnRenderImageIsCallFromInstance = true;
			try { 
				clrTarget_OnRenderImage441.Invoke(instance, new object[]{source, destination});
			} finally {
				m_OnRenderImageIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Parameterless forward with its own cached MethodBase and re-entry flag.
		/// </summary>
		public virtual void OnRenderObject() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnRenderObject451 == null) {
				clrTarget_OnRenderObject451 = ((System.Type)instance.Type).GetMethod("OnRenderObject");
			}
			if (clrTarget_OnRenderObject451 == null || m_OnRenderObjectIsCallFromInstance) {
				return;
			}
			m_OnRenderObjectIsCallFromInstance = true;
			try { 
				clrTarget_OnRenderObject451.Invoke(instance, new object[]{});
			} finally {
				m_OnRenderObjectIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Same pattern as OnRenderObject.
		/// </summary>
		public virtual void OnWillRenderObject() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnWillRenderObject461 == null) {
				clrTarget_OnWillRenderObject461 = ((System.Type)instance.Type).GetMethod("OnWillRenderObject");
			}
			if (clrTarget_OnWillRenderObject461 == null || m_OnWillRenderObjectIsCallFromInstance) {
				return;
			}
			m_OnWillRenderObjectIsCallFromInstance = true;
			try { 
				clrTarget_OnWillRenderObject461.Invoke(instance, new object[]{});
			} finally {
				m_OnWillRenderObjectIsCallFromInstance = false;
			}
		}

		/// <summary>
		/// Parameterless forward; like every message-named method here, a re-entrant call simply
		/// returns.
		/// </summary>
		public virtual void OnPostRender() {
			if (global::GarreDex.Core.Components.DataComponentBase.LoadShallowAssets == false)
				return;

			if (instance == null)
				return;

			if (clrTarget_OnPostRender471 == null) {
				clrTarget_OnPostRender471 = ((System.Type)instance.Type).GetMethod("OnPostRender");
			}
			if (clrTarget_OnPostRender471 == null || m_OnPostRenderIsCallFromInstance) {
				return;
			}
			m_OnPostRenderIsCallFromInstance = true;
			try { 
				clrTarget_OnPostRender471.Invoke(instance, new object[]{});
			} finally {
				m_OnPostRenderIsCallFromInstance = false;
			}
		}

	}
}
