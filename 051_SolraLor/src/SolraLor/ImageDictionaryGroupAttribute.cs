/*
 * Abstract INameable base: the Name getter returns String.Empty, the setter discards values and
 * never raises the abstract NameChanged event.
 */
using PRIRORA.SolraLor;
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace SolraLor {
	internal abstract class ImageDictionaryGroupAttribute : INameable {
		public string Name {
			get {
				return String.Empty;
			}
			set {
			}
		}

		public abstract event EventHandler<NameChangedEventArgs> NameChanged;
	}
}
