/*
 * Defines SNMP v3 credential values as immutable wrappers. V3Username and V3Password each hold one
 * string and give it value semantics: equality, ordering and hashing all depend only on an ordinal
 * comparison of that string, so two wrappers with the same text are interchangeable as dictionary
 * keys or in sorted sets. V3SecurityData is an abstract tagged union whose case classes combine
 * these wrappers with SnmpAuth and SnmpEnc settings, and each case passes its integer tag to the
 * base constructor. Nested debug-view classes, attached through DebuggerTypeProxy, show each
 * case's fields in the debugger in place of its hidden internal fields.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;

namespace Snmp
{
    public static partial class Api
    {
        /// <summary>
        /// Wraps a user name string as its own type, so a V3Password cannot be passed where a
        /// V3Username is expected; instances are immutable because the only field is readonly and
        /// set once in the constructor.
        /// </summary>
        [Serializable, System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class V3Username : IEquatable<V3Username>, IStructuralEquatable, IComparable<V3Username>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Public factory; the constructor is internal, so code outside the assembly creates
            /// instances only through this method. The string is stored without checks, including
            /// null or empty.
            /// </summary>
            public static V3Username NewV3Username(string item) { return new V3Username(item); }
            internal V3Username(string item) { this.item = item; }
            /// <summary>Get the first field of the single-case union type.</summary>
            public string Item { [System.Diagnostics.DebuggerNonUserCode] get { return item; } }
            /// <summary>
            /// Renders the value with F# structured formatting for the DebuggerDisplay attribute on
            /// the class.
            /// </summary>
            internal object __DebugDisplay() { return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<V3Username, string>, Unit, string, string>("%+0.8A")).Invoke(this); }
            /// <summary>
            /// Orders by ordinal character codes, not culture rules, so "B" sorts before "a"
            /// because 'B' is 66 and 'a' is 97.
            /// </summary>
            public int CompareTo(V3Username obj)
            {
                if (this == null) { return (obj == null) ? 0 : ~1; }
                // A null argument sorts before any instance, giving 1.
                if (obj == null) { return 1; }
                return string.CompareOrdinal(this.item, obj.item);
            }
            /// <summary>
            /// The cast throws InvalidCastException for an object of another type; a null object
            /// casts to null and reaches the branch that returns 1.
            /// </summary>
            public int CompareTo(object obj) { return CompareTo((V3Username)obj); }
            /// <summary>
            /// The comparer argument is ignored; ordering is always the ordinal string comparison,
            /// matching CompareTo(V3Username).
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                V3Username other = (V3Username)obj;
                if (this == null) { return (other == null) ? 0 : ~1; }
                if (other == null) { return 1; }
                return string.CompareOrdinal(this.item, other.item);
            }
            /// <summary>
            /// The equality comparer is ignored; the hash comes only from the wrapped string, which
            /// keeps it consistent with the ordinal Equals methods.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num2 = (this.item != null) ? this.item.GetHashCode() : 0;
                    // With num starting at 0 the shift terms add nothing, so the result is
                    // -1640531527 plus the string hash; a null item yields -1640531527 itself.
                    num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }
            /// <summary>
            /// Delegates to the structural overload; since that ignores its comparer, every call
            /// gives the same hash for the same text.
            /// </summary>
            public sealed override int GetHashCode() { return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer); }
            /// <summary>
            /// Returns false when obj is null or not a V3Username; otherwise compares the strings
            /// ordinally and case-sensitively, so "Admin" and "admin" differ.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    V3Username username = obj as V3Username;
                    if (username != null)
                    {
                        return string.Equals(this.item, username.item);
                    }
                    return false;
                }
                return obj == null;
            }
            /// <summary>
            /// Typed equality used by the object overload below; two wrappers around null strings
            /// are equal, since string.Equals(null, null) is true.
            /// </summary>
            public bool Equals(V3Username obj)
            {
                if (this == null) { return obj == null; }
                if (obj == null) { return false; }
                return string.Equals(this.item, obj.item);
            }
            /// <summary>
            /// The as-cast turns a null or wrong-typed argument into false before the typed Equals
            /// runs.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                V3Username username = obj as V3Username;
                return ((username != null) && Equals(username));
            }
            /// <summary>
            /// Always 0 because the type has exactly one case.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag { get { return 0; } }
            /// <summary>
            /// The wrapped text; being readonly, equality and hash results never change after
            /// construction, which keeps instances usable as keys.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string item;
        }
        /// <summary>
        /// Applies the same value rules as V3Username to a password: ordinal comparison, ordinal
        /// equality and a hash of the wrapped string. Being a separate type, a password never
        /// equals a username; Equals(object) returns false for one and CompareTo(object) throws on
        /// one.
        /// </summary>
        [Serializable, System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class V3Password : IEquatable<V3Password>, IStructuralEquatable, IComparable<V3Password>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Public factory for the internal constructor; the string is stored without checks,
            /// including null or empty.
            /// </summary>
            public static V3Password NewV3Password(string item) { return new V3Password(item); }
            internal V3Password(string item) { this.item = item; }
            /// <summary>Get the first field of the single-case union type.</summary>
            public string Item { [System.Diagnostics.DebuggerNonUserCode] get { return item; } }
            internal object __DebugDisplay() { return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<V3Password, string>, Unit, string, string>("%+0.8A")).Invoke(this); }
            public int CompareTo(V3Password obj)
            {
                if (this == null) { return (obj == null) ? 0 : ~1; }
                if (obj == null) { return 1; }
                return string.CompareOrdinal(this.item, obj.item);
            }
            public int CompareTo(object obj) { return CompareTo((V3Password)obj); }
            /// <summary>
            /// Ignores the comparer like the username version; casting an object that is not a
            /// V3Password throws.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                V3Password other = (V3Password)obj;
                if (this == null) { return (other == null) ? 0 : ~1; }
                if (other == null) { return 1; }
                return string.CompareOrdinal(this.item, other.item);
            }
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num2 = (this.item != null) ? this.item.GetHashCode() : 0;
                    // Same trace as the username hash: the result is -1640531527 plus the string's
                    // hash, or -1640531527 alone for a null item.
                    num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }
            public sealed override int GetHashCode() { return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer); }
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    V3Password password = obj as V3Password;
                    if (password != null)
                    {
                        return string.Equals(this.item, password.item);
                    }
                    return false;
                }
                return obj == null;
            }
            public bool Equals(V3Password obj)
            {
                if (this == null) { return obj == null; }
                if (obj == null) { return false; }
                return string.Equals(this.item, obj.item);
            }
            public sealed override bool Equals(object obj)
            {
                V3Password password = obj as V3Password;
                return ((password != null) && Equals(password));
            }
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag { get { return 0; } }
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string item;
        }
        [Serializable, System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public partial class V3EncryptionKey : IEquatable<V3EncryptionKey>, IStructuralEquatable, IComparable<V3EncryptionKey>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Public factory over the internal constructor; the key string is stored unchanged.
            /// </summary>
            public static V3EncryptionKey NewV3EncryptionKey(string item) { return new V3EncryptionKey(item); }
            internal V3EncryptionKey(string item) { this.item = item; }
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string item;
        }
        public abstract partial class V3SecurityData : IEquatable<V3SecurityData>, IStructuralEquatable, IComparable<V3SecurityData>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Debugger proxy for the Username case: exposes its single V3Username field as Item so
            /// the debugger shows it in place of the hidden internal field.
            /// </summary>
            internal class UsernameDebugView
            {
                [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal Api.V3SecurityData.Username _obj;
                /// <summary>
                /// Keeps the case instance being displayed; each property reads that instance's
                /// field when the debugger asks for it.
                /// </summary>
                public UsernameDebugView(Api.V3SecurityData.Username obj) { _obj = obj; }
                /// <summary>Get the first field of the union case.</summary>
                public Api.V3Username Item { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item; } }
            }
            /// <summary>
            /// Debugger proxy for the Authorization case, showing the user name, password and
            /// SnmpAuth value as Item1 to Item3.
            /// </summary>
            internal class AuthorizationDebugView
            {
                [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal Api.V3SecurityData.Authorization _obj;
                public AuthorizationDebugView(Api.V3SecurityData.Authorization obj) { _obj = obj; }
                /// <summary>Get the first field of the union case.</summary>
                public Api.V3Username Item1 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item1; } }
                /// <summary>Get the second field of the union case.</summary>
                public Api.V3Password Item2 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item2; } }
                /// <summary>Get the third field of the union case.</summary>
                public AlveNix.Cag.Common.NetworkMonitoring.SnmpAuth Item3 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item3; } }
            }
            /// <summary>
            /// Debugger proxy for Privacy, adding the encryption key and SnmpEnc value as Item4 and
            /// Item5 after the three fields in the same order as Authorization.
            /// </summary>
            internal class PrivacyDebugView
            {
                [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal Api.V3SecurityData.Privacy _obj;
                public PrivacyDebugView(Api.V3SecurityData.Privacy obj) { _obj = obj; }
                /// <summary>Get the first field of the union case.</summary>
                public Api.V3Username Item1 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item1; } }
                /// <summary>Get the second field of the union case.</summary>
                public Api.V3Password Item2 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item2; } }
                /// <summary>Get the third field of the union case.</summary>
                public AlveNix.Cag.Common.NetworkMonitoring.SnmpAuth Item3 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item3; } }
                /// <summary>Get the fourth field of the union case.</summary>
                public Api.V3EncryptionKey Item4 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item4; } }
                /// <summary>Get the fifth field of the union case.</summary>
                public AlveNix.Cag.Common.NetworkMonitoring.SnmpEnc Item5 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item5; } }
            }
            /// <summary>
            /// Debugger proxy for Unknown; each item is an option, so the debugger shows whether
            /// each credential is present.
            /// </summary>
            internal class UnknownDebugView
            {
                [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal Api.V3SecurityData.Unknown _obj;
                public UnknownDebugView(Api.V3SecurityData.Unknown obj) { _obj = obj; }
                /// <summary>Get the first field of the union case.</summary>
                public FSharpOption<Api.V3Username> Item1 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item1; } }
                /// <summary>Get the second field of the union case.</summary>
                public FSharpOption<Api.V3Password> Item2 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item2; } }
                /// <summary>Get the third field of the union case.</summary>
                public FSharpOption<Api.V3EncryptionKey> Item3 { [System.Diagnostics.DebuggerNonUserCode] get { return _obj.item3; } }
            }
            /// <summary>
            /// Union case carrying a full credential set: user name, password, SnmpAuth setting,
            /// encryption key and SnmpEnc setting.
            /// </summary>
            [Serializable, System.Runtime.CompilerServices.SpecialName, System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}"), System.Diagnostics.DebuggerTypeProxy(typeof(Api.V3SecurityData.PrivacyDebugView))]
            public class Privacy : Api.V3SecurityData
            {
                /// <summary>
                /// Passes tag 2 to the base constructor; Unknown passes 3, so each case keeps a
                /// distinct tag number. The constructor is internal, so outside code cannot build
                /// this case directly.
                /// </summary>
                [System.Diagnostics.DebuggerNonUserCode]
                internal Privacy(Api.V3Username item1, Api.V3Password item2, AlveNix.Cag.Common.NetworkMonitoring.SnmpAuth item3, Api.V3EncryptionKey item4, AlveNix.Cag.Common.NetworkMonitoring.SnmpEnc item5) : base(2)
                { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; this.item5 = item5; }
                /// <summary>Get the first field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public Api.V3Username Item1 { get { return item1; } }
                /// <summary>Get the second field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public Api.V3Password Item2 { get { return item2; } }
                /// <summary>Get the third field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public AlveNix.Cag.Common.NetworkMonitoring.SnmpAuth Item3 { get { return item3; } }
                /// <summary>Get the fourth field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public Api.V3EncryptionKey Item4 { get { return item4; } }
                /// <summary>Get the fifth field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public AlveNix.Cag.Common.NetworkMonitoring.SnmpEnc Item5 { get { return item5; } }
                /// <summary>
                /// Readonly fields hidden from the debugger; the public Item properties and
                /// PrivacyDebugView expose them instead.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly Api.V3Username item1; [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly Api.V3Password item2; [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly AlveNix.Cag.Common.NetworkMonitoring.SnmpAuth item3; [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly Api.V3EncryptionKey item4; [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly AlveNix.Cag.Common.NetworkMonitoring.SnmpEnc item5;
            }
            /// <summary>
            /// Union case whose user name, password and encryption key are each optional and may be
            /// None, so readers must check each before use; it carries no SnmpAuth or SnmpEnc
            /// value.
            /// </summary>
            [Serializable, System.Runtime.CompilerServices.SpecialName, System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}"), System.Diagnostics.DebuggerTypeProxy(typeof(Api.V3SecurityData.UnknownDebugView))]
            public class Unknown : Api.V3SecurityData
            {
                /// <summary>
                /// Tag 3 sets this case apart from Privacy's tag 2.
                /// </summary>
                [System.Diagnostics.DebuggerNonUserCode]
                internal Unknown(FSharpOption<Api.V3Username> item1, FSharpOption<Api.V3Password> item2, FSharpOption<Api.V3EncryptionKey> item3) : base(3)
                { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
                /// <summary>Get the first field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public FSharpOption<Api.V3Username> Item1 { get { return item1; } }
                /// <summary>Get the second field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public FSharpOption<Api.V3Password> Item2 { get { return item2; } }
                /// <summary>Get the third field of the union case.</summary>
                [System.Diagnostics.DebuggerNonUserCode]
                public FSharpOption<Api.V3EncryptionKey> Item3 { get { return item3; } }
                /// <summary>
                /// The options are stored as given; nothing here requires any of them to hold a
                /// value.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly FSharpOption<Api.V3Username> item1; [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly FSharpOption<Api.V3Password> item2; [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly FSharpOption<Api.V3EncryptionKey> item3;
            }
        }
    }
}
