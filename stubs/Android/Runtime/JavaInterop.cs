// Stand-in for Java.Interop (the JNI member tables the generated binding code calls): JniPeerMembers with its
// instance and static method invokers, JniType, JniObjectReference, JniArgumentValue. Calls go to the stand-in
// Java classes on StandIn.JavaVM.
using System;
using Android.Runtime;
using StandIn;

namespace Java.Interop
{
	public struct JniObjectReference
	{
		public JniObjectReference (IntPtr handle) { Handle = handle; }
		public IntPtr Handle { get; }
	}

	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct JniArgumentValue
	{
		[System.Runtime.InteropServices.FieldOffset (0)] internal bool z;
		[System.Runtime.InteropServices.FieldOffset (0)] internal int i;
		[System.Runtime.InteropServices.FieldOffset (0)] internal long j;
		[System.Runtime.InteropServices.FieldOffset (0)] internal IntPtr l;
		public JniArgumentValue (int value) : this () { i = value; }
		public JniArgumentValue (IntPtr value) : this () { l = value; }
	}

	public sealed class JniType
	{
		internal JniType (string name)
		{
			Name = name;
			PeerReference = new JniObjectReference (JavaVM.NewRef (JavaVM.ClassOf (name)));
		}
		public string Name { get; }
		public JniObjectReference PeerReference { get; }
	}

	public class JniPeerMembers
	{
		JniType peerType;

		public JniPeerMembers (string jniPeerTypeName, Type managedPeerType)
		{
			JniPeerTypeName = jniPeerTypeName;
			ManagedPeerType = managedPeerType;
			InstanceMethods = new JniInstanceMethods (this);
			StaticMethods = new JniStaticMethods (this);
			JavaVM.BindManagedType (jniPeerTypeName, managedPeerType);
		}

		internal string JniPeerTypeName { get; }
		public Type ManagedPeerType { get; }
		public JniType JniPeerType => peerType ??= new JniType (JniPeerTypeName);
		public JniInstanceMethods InstanceMethods { get; }
		public JniStaticMethods StaticMethods { get; }

		static (string name, string sig) Split (string encodedMember)
		{
			int dot = encodedMember.IndexOf ('.');
			return (encodedMember.Substring (0, dot), encodedMember.Substring (dot + 1));
		}

		public sealed unsafe class JniInstanceMethods
		{
			readonly JniPeerMembers members;
			internal JniInstanceMethods (JniPeerMembers members) { this.members = members; }

			/// <summary>Allocates the Java object and runs its constructor; a managed subclass gets a callable wrapper.</summary>
			public JniObjectReference StartCreateInstance (string constructorSignature, Type declaringType, JniArgumentValue* parameters)
			{
				var o = JavaVM.NewInstance (members.JniPeerTypeName, constructorSignature, JavaVM.ReadArgs (constructorSignature, (long*) parameters));
				if (declaringType != members.ManagedPeerType)
					o.MakeCallableWrapper (declaringType);
				return new JniObjectReference (JavaVM.NewRef (o));
			}

			/// <summary>
			/// Empty because StartCreateInstance already ran the Java constructor here.
			/// Java.Interop can instead allocate in StartCreateInstance and run the constructor in
			/// this call.
			/// </summary>
			public void FinishCreateInstance (string constructorSignature, IJavaObject self, JniArgumentValue* parameters)
			{
			}

			object Call (string encodedMember, IJavaObject self, JniArgumentValue* parameters, bool nonvirtual)
			{
				var (name, sig) = Split (encodedMember);
				var o = JavaVM.Get (self.Handle);
				var args = JavaVM.ReadArgs (sig, (long*) parameters);
				return nonvirtual ? o.InvokeJava (name, sig, args) : o.Invoke (name, sig, args);
			}

			// Virtual: a managed subclass calls the Java implementation (its override is already running).
			bool NonvirtualFor (IJavaObject self) => self.GetType () != members.ManagedPeerType;

			JniObjectReference Ref (object result) => new JniObjectReference (JavaVM.NewRef ((JavaObject) result));

			public JniObjectReference InvokeAbstractObjectMethod (string encodedMember, IJavaObject self, JniArgumentValue* parameters)
				=> Ref (Call (encodedMember, self, parameters, false));
			public void InvokeAbstractVoidMethod (string encodedMember, IJavaObject self, JniArgumentValue* parameters)
				=> Call (encodedMember, self, parameters, false);
			public JniObjectReference InvokeVirtualObjectMethod (string encodedMember, IJavaObject self, JniArgumentValue* parameters)
				=> Ref (Call (encodedMember, self, parameters, NonvirtualFor (self)));
			public void InvokeVirtualVoidMethod (string encodedMember, IJavaObject self, JniArgumentValue* parameters)
				=> Call (encodedMember, self, parameters, NonvirtualFor (self));
			public JniObjectReference InvokeNonvirtualObjectMethod (string encodedMember, IJavaObject self, JniArgumentValue* parameters)
				=> Ref (Call (encodedMember, self, parameters, true));
		}

		public sealed unsafe class JniStaticMethods
		{
			readonly JniPeerMembers members;
			internal JniStaticMethods (JniPeerMembers members) { this.members = members; }

			public bool InvokeBooleanMethod (string encodedMember, JniArgumentValue* parameters)
			{
				var (name, sig) = Split (encodedMember);
				return (bool) JavaVM.InvokeStatic (members.JniPeerTypeName, name, sig, JavaVM.ReadArgs (sig, (long*) parameters));
			}
		}
	}
}
