using System;

namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// Singleton class to allow only one instance of an IInterCancellingPopup to be open at a time.
	/// 
	/// Put this code at the end of constructors of implementing classes:
	/// InterCancellingPopupSelector.Instance.SetCurrentOpenPopupInstance(this);
	/// </summary>
	public class InterCancellingPopupSelector
	{
		private IInterCancellingPopup _instance;

		/// <summary>
		/// Lazy creation is thread-safe by default, so only one selector ever exists.
		/// </summary>
		private static readonly Lazy<InterCancellingPopupSelector> _instancer = new Lazy<InterCancellingPopupSelector>(() => new InterCancellingPopupSelector());

		private InterCancellingPopupSelector()
		{ }
		public static InterCancellingPopupSelector Instance => _instancer.Value;

		public void SetCurrentOpenPopupInstance(IInterCancellingPopup instance)
		{
			// No change needed
			if (_instance == instance)
				return;

			// Close old instance
			_instance?.Close();
			_instance = instance;

			// Open new instance
			_instance?.Open();
		}
	}
}
