/*
 * A string-valued enumeration pattern. Each subclass exposes its members as public static fields.
 * The base class compares, hashes and prints members by Value, and finds members by value through
 * reflection. JobStatus uses it with three members and converts implicitly from a string value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace LiftingGear_Windows.enums
{
    /// <summary>
    /// Members compare by Value, so two separately built instances of the same type with the same
    /// Value are equal.
    /// </summary>
    [Serializable]
    public abstract class Enumeration
    {
        private readonly string _value;
        private readonly string _description;
        public string Value
        {
            get
            {
                return _value;
            }
        }
        public string Description
        {
            get
            {
                // Falls back to Value when no description was given, so JobStatus("1", "") shows
                // "1".
                return String.IsNullOrWhiteSpace(_description) ? _value : _description;
            }
        }
        /// <summary>
        /// Leaves Value and Description null; it lets derived types meet the new() constraint of
        /// GetAll, FromValue and Parse.
        /// </summary>
        protected Enumeration()
        {

        }
        protected Enumeration(string value, string description = "")
        {
            _value = value;
            _description = description;
        }
        /// <summary>
        /// Equal only when obj is an Enumeration whose type is this instance's type or derives from
        /// it, and the Values match by ordinal string comparison. A sibling subclass with the same
        /// Value is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherValue = obj as Enumeration;
            return otherValue != null
                && GetType().IsInstanceOfType(obj)
                && Value.Equals(otherValue.Value);
        }
        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
        /// <summary>
        /// Two nulls are equal, and a null never equals an instance. Otherwise Equals decides, with
        /// the left operand's type setting the type test.
        /// </summary>
        public static bool operator ==(Enumeration lhs, Enumeration rhs)
        {
            if (((object)lhs) == null)
            {
                return (((object)rhs) == null);
            }
            return lhs.Equals(rhs);
        }
        public static bool operator !=(Enumeration lhs, Enumeration rhs)
        {
            return !(lhs == rhs);
        }
        public override string ToString()
        {
            return _value;
        }
        public string GetValue()
        {
            return _value;
        }

        /// <summary>
        /// Reads the public static fields declared on T itself, without inherited ones, and casts
        /// each value to T. A public static field of another type there would make the cast throw
        /// InvalidCastException during enumeration. For JobStatus this yields Current, Previous and
        /// Archive.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : Enumeration, new()
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(null))
                .Cast<T>();
        }

        /// <summary>
        /// Finds the member whose Value equals the string exactly. For JobStatus "2" gives
        /// Previous, while "02" or null makes Parse throw ApplicationException.
        /// </summary>
        public static T FromValue<T>(string value) where T : Enumeration, new()
        {
            var matchingItem = Parse<T, string>(value, item => item.Value == value);
            return matchingItem;
        }

        /// <summary>
        /// Takes the first member that matches the predicate. When none matches it throws
        /// ApplicationException naming the value and the type, so callers never get null back.
        /// </summary>
        private static T Parse<T, TK>(TK value, Func<T, bool> predicate) where T : Enumeration, new()
        {
            var matchingItem = GetAll<T>().FirstOrDefault(predicate);

            if (matchingItem == null)
            {
                var message = string.Format("'{0}' is not a valid in {1}", value, typeof(T));
                throw new ApplicationException(message);
            }

            return matchingItem;
        }
    }

    public class JobStatus : Enumeration
    {
        public JobStatus()
        {
        }

        public JobStatus(string value, string name)
            : base(value, name)
        {

        }

        /// <summary>
        /// Lets a string be assigned where a JobStatus is expected; an unknown string throws at the
        /// conversion.
        /// </summary>
        public static implicit operator JobStatus(string value) => FromValue<JobStatus>(value);
        /// <summary>
        /// The first argument is Value and the second is the name that Description returns.
        /// </summary>
        public static JobStatus Current = new JobStatus("1", "Current");
        public static JobStatus Previous = new JobStatus("2", "Previous");
        public static JobStatus Archive = new JobStatus("3", "Archive");
    }
}
