using System;
using TorveLin.IO;

namespace TorveLin.Gps.Nmea
{
	/// <summary>
	/// Represents an error that has occurred parsing an <see cref="NmeaSentence"/> object.
	/// </summary>
	public class NmeaSentenceException: PacketException
	{
		#region Instance members
		/// <summary>
		/// Create a new instance of the <see cref="NmeaSentenceException"/> class.
		/// </summary>
		public NmeaSentenceException()
		{
		}

		/// <summary>
		/// Create a new instance of the <see cref="NmeaSentenceException"/> class.
		/// </summary>
		public NmeaSentenceException(
			NmeaSentence sentence,
			string message
		): base(
			sentence,
			message
		)
		{
		}

		/// <summary>
		/// Create a new instance of the <see cref="NmeaSentenceException"/> class.
		/// </summary>
		public NmeaSentenceException(
			NmeaSentence sentence,
			string message,
			Exception innerException
		): base(
			sentence,
			message,
			innerException
		)
		{
		}

		/// <summary>
		/// Get's the sentence that caused the error.
		/// </summary>
		public NmeaSentence Sentence
		{
			// A null packet casts to null, and any packet that is not an NmeaSentence makes this
			// cast throw InvalidCastException. The constructors that take a sentence only accept
			// an NmeaSentence.
			get{return (NmeaSentence)base.Packet;}
		}
		#endregion
	}

	/// <summary>
	/// Provides data for events that occur when an exception is encountered while parsing an <see cref="NmeaSentence"/> object.
	/// </summary>
	public class NmeaSentenceExceptionEventArgs: PacketExceptionEventArgs
	{
		#region Instance members
		/// <summary>
		/// Create a new instance of <see cref="NmeaSentenceExceptionEventArgs"/> class.
		/// </summary>
		public NmeaSentenceExceptionEventArgs(NmeaSentenceException exception): base(exception)
		{}

		/// <summary>
		/// Get's the <see cref="NmeaSentence"/> that caused the <see cref="NmeaSentenceException"/>.
		/// </summary>
		public NmeaSentence Sentence
		{
			// The constructor accepts only an NmeaSentenceException, so this cast holds for any
			// non-null exception. The sentence is then read through that exception's own property;
			// Empty, which has no exception, has no sentence.
			get{return Exception == null ? null : ((NmeaSentenceException)Exception).Sentence;}
		}
		#endregion

		#region Class members
		/// <summary>
		/// An instance of the <see cref="NmeaSentenceExceptionEventArgs"/> class not representing any <see cref="NmeaSentenceException"/>.
		/// </summary>
		public static readonly NmeaSentenceExceptionEventArgs Empty = new NmeaSentenceExceptionEventArgs(null);
		#endregion
	}
}
