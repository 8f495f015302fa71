/*
 * Makes a Java ad-request class usable from managed code through a peer object. Each setter packs
 * its arguments into JNI values and calls the matching Java method on the wrapped handle. Each n_
 * callback goes the other way, so Java calls can reach managed overrides. Class handles, method
 * IDs and callback delegates are cached in static fields on first use and shared by all instances.
 * Every setter chooses virtual or nonvirtual dispatch by comparing the runtime type with
 * ThresholdType. The nested BorderType wrapper reads Java enum constants and calls valueOf and
 * values the same way.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads.Searchads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']"
	[global::Android.Runtime.Register ("com/google/ads/searchads/SearchAdRequest", DoNotGenerateAcw=true)]
	public class SearchAdRequest : global::Com.Google.Ads.AdRequest
 {
		/// <summary>
		/// Global reference to the Java class. JNIEnv.FindClass fills it through class_ref the
		/// first time any member needs it, and every instance shares it.
		/// </summary>
		internal static IntPtr java_class_handle;
		
		/// <summary>
		/// Every method ID lookup below goes through this property, so the Java class is resolved
		/// lazily, on first use.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				// Passing the field by ref lets FindClass store the handle, so later reads reuse
				// it instead of searching again.
				return JNIEnv.FindClass ("com/google/ads/searchads/SearchAdRequest", ref java_class_handle);
			}
		}

		/// <summary>
		/// Together with ThresholdType, this tells the setters which Java class this binding is
		/// for. A managed subclass inherits these overrides unchanged, so they keep pointing at
		/// this class and not at the subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Setters compare GetType() with this value. If they are equal, the object is exactly this
		/// binding type, so an ordinary virtual Java call cannot reach a managed override.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (SearchAdRequest); }
		}
		

		/// <summary>
		/// Wraps an existing Java object instead of creating one. The transfer argument says
		/// whether this peer takes over the given reference or leaves it with the caller.
		/// </summary>
		protected SearchAdRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// ID of the no-argument Java constructor, cached after the first exact-type construction.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/constructor[@name='SearchAdRequest' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe SearchAdRequest ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
			// A nonzero handle means a Java object is already bound to this peer, so creating
			// another would leave two Java objects behind one managed object.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass is created from its own Java class, looked up from GetType().
			// That way Java-side calls to overridden setters are routed back into the managed
			// overrides, which the base constructor ID could not do.
			if (GetType () != typeof (SearchAdRequest)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				// Creation is split in two steps. StartCreateInstance allocates the object, and
				// SetHandle takes over the returned local reference. FinishCreateInstance then
				// runs the Java constructor, so the handle is already set when it runs.
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// Exact-type path: the constructor ID is looked up once and reused for every later
			// instance.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			// The same two-step creation as the subclass path, but with the cached constructor ID
			// on this class.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Delegate that Java calls when it invokes setAnchorTextColor on an object whose managed
		/// type overrides it. It is created once, and holding it in a static field keeps it alive
		/// while native code holds a pointer to it.
		/// </summary>
		static Delegate cb_setAnchorTextColor_I;
#pragma warning disable 0169
		/// <summary>
		/// No C# code calls this getter. The runtime finds it by the name given as the third
		/// argument of the Register attribute on SetAnchorTextColor.
		/// </summary>
		static Delegate GetSetAnchorTextColor_IHandler ()
		{
			// The cast fixes the delegate shape to (JNI env, this, int), which matches the (I)V
			// Java signature.
			if (cb_setAnchorTextColor_I == null)
				cb_setAnchorTextColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAnchorTextColor_I);
			return cb_setAnchorTextColor_I;
		}

		/// <summary>
		/// Entry point from Java. The object handle is mapped to its managed peer, and the call
		/// goes to the virtual method, which runs the managed override if one exists.
		/// </summary>
		static void n_SetAnchorTextColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// DoNotTransfer is used because native__this belongs to the Java caller for the length
			// of this call. Taking it over would release a reference this code does not own.
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetAnchorTextColor (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// ID of Java setAnchorTextColor(int) on this class, resolved on the first call.
		/// </summary>
		static IntPtr id_setAnchorTextColor_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setAnchorTextColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setAnchorTextColor", "(I)V", "GetSetAnchorTextColor_IHandler")]
		public virtual unsafe void SetAnchorTextColor (int p0)
		{
			// The ID comes from class_ref, not ThresholdClass, so it always names this class's
			// method, which suits the exact-type virtual call.
			if (id_setAnchorTextColor_I == IntPtr.Zero)
				id_setAnchorTextColor_I = JNIEnv.GetMethodID (class_ref, "setAnchorTextColor", "(I)V");
			// One JValue slot per Java parameter. It is allocated on the stack, so nothing needs
			// freeing.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// On an exact type match, this is an ordinary virtual call. Otherwise the object is a
			// managed subclass, and a virtual Java call would come back into the managed override.
			// If that override calls base.SetAnchorTextColor, it would loop without end, so the
			// nonvirtual call runs this class's Java body directly. The ID for that branch is
			// looked up on every call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setAnchorTextColor_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAnchorTextColor", "(I)V"), __args);
		}

		/// <summary>
		/// Callback delegate for setBackgroundColor, built and cached like the anchor text color
		/// one.
		/// </summary>
		static Delegate cb_setBackgroundColor_I;
#pragma warning disable 0169
		static Delegate GetSetBackgroundColor_IHandler ()
		{
			if (cb_setBackgroundColor_I == null)
				cb_setBackgroundColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetBackgroundColor_I);
			return cb_setBackgroundColor_I;
		}

		static void n_SetBackgroundColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// Maps the Java object to its peer without taking ownership, then forwards the int
			// unchanged.
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetBackgroundColor (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setBackgroundColor(int), resolved lazily from class_ref.
		/// </summary>
		static IntPtr id_setBackgroundColor_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setBackgroundColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setBackgroundColor", "(I)V", "GetSetBackgroundColor_IHandler")]
		public virtual unsafe void SetBackgroundColor (int p0)
		{
			if (id_setBackgroundColor_I == IntPtr.Zero)
				id_setBackgroundColor_I = JNIEnv.GetMethodID (class_ref, "setBackgroundColor", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Example: a managed subclass calling SetBackgroundColor(5) finds that GetType()
			// differs from ThresholdType. It takes the nonvirtual branch, so 5 reaches this
			// class's Java setBackgroundColor even when the subclass overrides it.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setBackgroundColor_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBackgroundColor", "(I)V"), __args);
		}

		/// <summary>
		/// Two-int variant. The delegate type takes two int parameters to match the (II)V
		/// signature.
		/// </summary>
		static Delegate cb_setBackgroundGradient_II;
#pragma warning disable 0169
		static Delegate GetSetBackgroundGradient_IIHandler ()
		{
			if (cb_setBackgroundGradient_II == null)
				cb_setBackgroundGradient_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_SetBackgroundGradient_II);
			return cb_setBackgroundGradient_II;
		}

		/// <summary>
		/// Both ints are forwarded in the order Java passed them.
		/// </summary>
		static void n_SetBackgroundGradient_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetBackgroundGradient (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setBackgroundGradient(int, int), cached after its first use.
		/// </summary>
		static IntPtr id_setBackgroundGradient_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setBackgroundGradient' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("setBackgroundGradient", "(II)V", "GetSetBackgroundGradient_IIHandler")]
		public virtual unsafe void SetBackgroundGradient (int p0, int p1)
		{
			if (id_setBackgroundGradient_II == IntPtr.Zero)
				id_setBackgroundGradient_II = JNIEnv.GetMethodID (class_ref, "setBackgroundGradient", "(II)V");
			// Two slots: __args[0] carries p0 and __args[1] carries p1, matching the (II)V
			// signature. Swapping them would swap the Java arguments.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setBackgroundGradient_II, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBackgroundGradient", "(II)V"), __args);
		}

		/// <summary>
		/// Callback delegate for setBorderColor, following the same single-int pattern.
		/// </summary>
		static Delegate cb_setBorderColor_I;
#pragma warning disable 0169
		static Delegate GetSetBorderColor_IHandler ()
		{
			if (cb_setBorderColor_I == null)
				cb_setBorderColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetBorderColor_I);
			return cb_setBorderColor_I;
		}

		static void n_SetBorderColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// Wraps the Java object as a peer without ownership and forwards to the virtual
			// SetBorderColor.
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetBorderColor (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setBorderColor(int), resolved lazily.
		/// </summary>
		static IntPtr id_setBorderColor_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setBorderColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setBorderColor", "(I)V", "GetSetBorderColor_IHandler")]
		public virtual unsafe void SetBorderColor (int p0)
		{
			if (id_setBorderColor_I == IntPtr.Zero)
				id_setBorderColor_I = JNIEnv.GetMethodID (class_ref, "setBorderColor", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setBorderColor_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBorderColor", "(I)V"), __args);
		}

		/// <summary>
		/// Callback delegate for setBorderThickness, following the same single-int pattern.
		/// </summary>
		static Delegate cb_setBorderThickness_I;
#pragma warning disable 0169
		static Delegate GetSetBorderThickness_IHandler ()
		{
			if (cb_setBorderThickness_I == null)
				cb_setBorderThickness_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetBorderThickness_I);
			return cb_setBorderThickness_I;
		}

		static void n_SetBorderThickness_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// Forwards the Java call to the virtual SetBorderThickness on the mapped peer.
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetBorderThickness (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setBorderThickness(int), cached after its first use.
		/// </summary>
		static IntPtr id_setBorderThickness_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setBorderThickness' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setBorderThickness", "(I)V", "GetSetBorderThickness_IHandler")]
		public virtual unsafe void SetBorderThickness (int p0)
		{
			if (id_setBorderThickness_I == IntPtr.Zero)
				id_setBorderThickness_I = JNIEnv.GetMethodID (class_ref, "setBorderThickness", "(I)V");
			// For example, SetBorderThickness(2) stores 2 in __args[0] unchanged. No range check
			// is made here, so any int goes on to the Java method.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setBorderThickness_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBorderThickness", "(I)V"), __args);
		}

		/// <summary>
		/// The parameter is a Java object, so this delegate receives it as a raw IntPtr rather than
		/// an int.
		/// </summary>
		static Delegate cb_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_;
#pragma warning disable 0169
		static Delegate GetSetBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_Handler ()
		{
			if (cb_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_ == null)
				cb_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_);
			return cb_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_;
		}

		/// <summary>
		/// Both the object and its enum argument arrive as JNI references owned by the Java caller.
		/// </summary>
		static void n_SetBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The incoming enum reference is wrapped as a BorderType peer without taking
			// ownership, for the same reason as native__this.
			Com.Google.Ads.Searchads.SearchAdRequest.BorderType p0 = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest.BorderType> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetBorderType (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// The JNI signature uses $ because BorderType is a Java nested class.
		/// </summary>
		static IntPtr id_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setBorderType' and count(parameter)=1 and parameter[1][@type='com.google.ads.searchads.SearchAdRequest.BorderType']]"
		[Register ("setBorderType", "(Lcom/google/ads/searchads/SearchAdRequest$BorderType;)V", "GetSetBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_Handler")]
		public virtual unsafe void SetBorderType (Com.Google.Ads.Searchads.SearchAdRequest.BorderType p0)
		{
			// The method ID is looked up against the nested class signature, so the name and the
			// signature string must match the Java declaration exactly.
			if (id_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_ == IntPtr.Zero)
				id_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_ = JNIEnv.GetMethodID (class_ref, "setBorderType", "(Lcom/google/ads/searchads/SearchAdRequest$BorderType;)V");
			JValue* __args = stackalloc JValue [1];
			// A JValue built from the wrapper passes its Java handle. The enum object stays owned
			// by its peer, so no local reference is deleted afterwards, unlike in the string
			// setters.
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setBorderType_Lcom_google_ads_searchads_SearchAdRequest_BorderType_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBorderType", "(Lcom/google/ads/searchads/SearchAdRequest$BorderType;)V"), __args);
		}

		/// <summary>
		/// Callback delegate for setCustomChannels. The string parameter arrives as a raw IntPtr.
		/// </summary>
		static Delegate cb_setCustomChannels_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetCustomChannels_Ljava_lang_String_Handler ()
		{
			if (cb_setCustomChannels_Ljava_lang_String_ == null)
				cb_setCustomChannels_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetCustomChannels_Ljava_lang_String_);
			return cb_setCustomChannels_Ljava_lang_String_;
		}

		/// <summary>
		/// Java calls this with a Java string reference, which is turned into a managed string
		/// before the forward.
		/// </summary>
		static void n_SetCustomChannels_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// JNIEnv.GetString produces a managed string from the Java one. DoNotTransfer leaves
			// the caller's reference alone.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetCustomChannels (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setCustomChannels(String), resolved lazily.
		/// </summary>
		static IntPtr id_setCustomChannels_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setCustomChannels' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setCustomChannels", "(Ljava/lang/String;)V", "GetSetCustomChannels_Ljava_lang_String_Handler")]
		public virtual unsafe void SetCustomChannels (string p0)
		{
			if (id_setCustomChannels_Ljava_lang_String_ == IntPtr.Zero)
				id_setCustomChannels_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setCustomChannels", "(Ljava/lang/String;)V");
			// NewString creates a Java string as a local reference owned by this method, which is
			// why the finally block below releases it.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setCustomChannels_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setCustomChannels", "(Ljava/lang/String;)V"), __args);
			} finally {
				// This runs whether or not the Java call throws, so repeated calls do not pile up
				// local references.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate cb_setDescriptionTextColor_I;
#pragma warning disable 0169
		static Delegate GetSetDescriptionTextColor_IHandler ()
		{
			if (cb_setDescriptionTextColor_I == null)
				cb_setDescriptionTextColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDescriptionTextColor_I);
			return cb_setDescriptionTextColor_I;
		}

		static void n_SetDescriptionTextColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetDescriptionTextColor (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setDescriptionTextColor_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setDescriptionTextColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setDescriptionTextColor", "(I)V", "GetSetDescriptionTextColor_IHandler")]
		public virtual unsafe void SetDescriptionTextColor (int p0)
		{
			if (id_setDescriptionTextColor_I == IntPtr.Zero)
				id_setDescriptionTextColor_I = JNIEnv.GetMethodID (class_ref, "setDescriptionTextColor", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setDescriptionTextColor_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDescriptionTextColor", "(I)V"), __args);
		}

		/// <summary>
		/// Callback delegate for setFontFace, built like the other string-setter callbacks.
		/// </summary>
		static Delegate cb_setFontFace_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetFontFace_Ljava_lang_String_Handler ()
		{
			if (cb_setFontFace_Ljava_lang_String_ == null)
				cb_setFontFace_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFontFace_Ljava_lang_String_);
			return cb_setFontFace_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java string argument and forwards it to the virtual SetFontFace.
		/// </summary>
		static void n_SetFontFace_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetFontFace (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setFontFace(String), cached after its first use.
		/// </summary>
		static IntPtr id_setFontFace_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setFontFace' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setFontFace", "(Ljava/lang/String;)V", "GetSetFontFace_Ljava_lang_String_Handler")]
		public virtual unsafe void SetFontFace (string p0)
		{
			if (id_setFontFace_Ljava_lang_String_ == IntPtr.Zero)
				id_setFontFace_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setFontFace", "(Ljava/lang/String;)V");
			// Same string conversion and finally-block release as SetCustomChannels.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setFontFace_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setFontFace", "(Ljava/lang/String;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Callback delegate for setHeaderTextColor, following the single-int pattern.
		/// </summary>
		static Delegate cb_setHeaderTextColor_I;
#pragma warning disable 0169
		static Delegate GetSetHeaderTextColor_IHandler ()
		{
			if (cb_setHeaderTextColor_I == null)
				cb_setHeaderTextColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetHeaderTextColor_I);
			return cb_setHeaderTextColor_I;
		}

		/// <summary>
		/// Forwards the Java call to the virtual SetHeaderTextColor on the mapped peer.
		/// </summary>
		static void n_SetHeaderTextColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetHeaderTextColor (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setHeaderTextColor(int), resolved lazily.
		/// </summary>
		static IntPtr id_setHeaderTextColor_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setHeaderTextColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setHeaderTextColor", "(I)V", "GetSetHeaderTextColor_IHandler")]
		public virtual unsafe void SetHeaderTextColor (int p0)
		{
			if (id_setHeaderTextColor_I == IntPtr.Zero)
				id_setHeaderTextColor_I = JNIEnv.GetMethodID (class_ref, "setHeaderTextColor", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setHeaderTextColor_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setHeaderTextColor", "(I)V"), __args);
		}

		/// <summary>
		/// Callback delegate for setHeaderTextSize, following the single-int pattern.
		/// </summary>
		static Delegate cb_setHeaderTextSize_I;
#pragma warning disable 0169
		static Delegate GetSetHeaderTextSize_IHandler ()
		{
			if (cb_setHeaderTextSize_I == null)
				cb_setHeaderTextSize_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetHeaderTextSize_I);
			return cb_setHeaderTextSize_I;
		}

		/// <summary>
		/// Forwards the Java call to the virtual SetHeaderTextSize on the mapped peer.
		/// </summary>
		static void n_SetHeaderTextSize_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetHeaderTextSize (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setHeaderTextSize_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setHeaderTextSize' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setHeaderTextSize", "(I)V", "GetSetHeaderTextSize_IHandler")]
		public virtual unsafe void SetHeaderTextSize (int p0)
		{
			// The ID is cached for the exact-type path. The subclass branch below looks the method
			// up again on ThresholdClass.
			if (id_setHeaderTextSize_I == IntPtr.Zero)
				id_setHeaderTextSize_I = JNIEnv.GetMethodID (class_ref, "setHeaderTextSize", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setHeaderTextSize_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setHeaderTextSize", "(I)V"), __args);
		}

		/// <summary>
		/// Callback delegate for setQuery, built like the other string-setter callbacks.
		/// </summary>
		static Delegate cb_setQuery_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetQuery_Ljava_lang_String_Handler ()
		{
			if (cb_setQuery_Ljava_lang_String_ == null)
				cb_setQuery_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetQuery_Ljava_lang_String_);
			return cb_setQuery_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java string and forwards it to the virtual SetQuery.
		/// </summary>
		static void n_SetQuery_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Google.Ads.Searchads.SearchAdRequest __this = global::Java.Lang.Object.GetObject<Com.Google.Ads.Searchads.SearchAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetQuery (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setQuery(String), cached after its first use.
		/// </summary>
		static IntPtr id_setQuery_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest']/method[@name='setQuery' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setQuery", "(Ljava/lang/String;)V", "GetSetQuery_Ljava_lang_String_Handler")]
		public virtual unsafe void SetQuery (string p0)
		{
			if (id_setQuery_Ljava_lang_String_ == IntPtr.Zero)
				id_setQuery_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setQuery", "(Ljava/lang/String;)V");
			// The query text becomes a new Java local reference that this method must release.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setQuery_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setQuery", "(Ljava/lang/String;)V"), __args);
			} finally {
				// Releases the query string reference even if the Java call throws.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest.BorderType']"
		[global::Android.Runtime.Register ("com/google/ads/searchads/SearchAdRequest$BorderType", DoNotGenerateAcw=true)]
		public sealed class BorderType : global::Java.Lang.Enum {
			/// <summary>
			/// Wrapper for a Java enum whose four constants are read from static Java fields. This
			/// handle is declared new to hide a same-named inherited member, so lookups in this
			/// class use the nested enum's own Java class.
			/// </summary>
			internal static new IntPtr java_class_handle;
			
			/// <summary>
			/// Resolves the nested Java class once and caches it in the field above.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/google/ads/searchads/SearchAdRequest$BorderType", ref java_class_handle);
				}
			}

			/// <summary>
			/// The class is sealed, so no managed subclass can make these differ from the runtime
			/// type.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (SearchAdRequest.BorderType); }
			 }
			

			/// <summary>
			/// Internal, so code outside this assembly gets instances only from the constant
			/// properties, ValueOf or Values, which wrap existing Java enum objects.
			/// </summary>
			internal BorderType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Field ID of the Java DASHED constant, looked up on the first read and reused after
			/// that.
			/// </summary>
			static IntPtr DASHED_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest.BorderType']/field[@name='DASHED']"
			[Register ("DASHED")]
			public static global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType Dashed {
				get {
					// The field descriptor must name the enum's own type, because the constants
					// are static fields of that type.
					if (DASHED_jfieldId == IntPtr.Zero)
						DASHED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DASHED", "Lcom/google/ads/searchads/SearchAdRequest$BorderType;");
					// Each read fetches the static field again and gets a new local reference.
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DASHED_jfieldId);
					// TransferLocalRef hands that local reference to the wrapper, which releases
					// it.
					return global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Lazy field ID for the DOTTED constant, read the same way as Dashed.
			/// </summary>
			static IntPtr DOTTED_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest.BorderType']/field[@name='DOTTED']"
			[Register ("DOTTED")]
			public static global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType Dotted {
				get {
					if (DOTTED_jfieldId == IntPtr.Zero)
						DOTTED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DOTTED", "Lcom/google/ads/searchads/SearchAdRequest$BorderType;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DOTTED_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Lazy field ID for the NONE constant, read the same way as Dashed.
			/// </summary>
			static IntPtr NONE_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest.BorderType']/field[@name='NONE']"
			[Register ("NONE")]
			public static global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType None {
				get {
					if (NONE_jfieldId == IntPtr.Zero)
						NONE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NONE", "Lcom/google/ads/searchads/SearchAdRequest$BorderType;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NONE_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Lazy field ID for the SOLID constant, read the same way as Dashed.
			/// </summary>
			static IntPtr SOLID_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest.BorderType']/field[@name='SOLID']"
			[Register ("SOLID")]
			public static global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType Solid {
				get {
					if (SOLID_jfieldId == IntPtr.Zero)
						SOLID_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SOLID", "Lcom/google/ads/searchads/SearchAdRequest$BorderType;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SOLID_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Static method ID for the Java enum's valueOf(String).
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest.BorderType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/google/ads/searchads/SearchAdRequest$BorderType;", "")]
			public static unsafe global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType ValueOf (string p0)
			{
				// GetStaticMethodID is used because valueOf is static. An instance method lookup
				// would not find it.
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/google/ads/searchads/SearchAdRequest$BorderType;");
				// The name becomes a Java string here and is released in the finally block, as in
				// the string setters.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					// The returned local reference is taken over by the wrapper. A name that
					// matches no constant makes the Java valueOf throw, and the finally block
					// still frees the name string.
					global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType __ret = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
					return __ret;
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Static method ID for the Java enum's values().
			/// </summary>
			static IntPtr id_values;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads.searchads']/class[@name='SearchAdRequest.BorderType']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/google/ads/searchads/SearchAdRequest$BorderType;", "")]
			public static unsafe global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType[] Values ()
			{
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/google/ads/searchads/SearchAdRequest$BorderType;");
				// values() returns a Java array as a local reference. JNIEnv.GetArray builds a
				// managed BorderType array from it, and TransferLocalRef releases the Java array
				// reference.
				return (global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Google.Ads.Searchads.SearchAdRequest.BorderType));
			}

		}

	}
}
