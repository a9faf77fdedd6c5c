/*
 * Declares a predicate delegate that tests an ActivitySettings profile.
 */
using System;

namespace Diagnostics {
	internal delegate Boolean DeviceEditor(ActivitySettings c_Profile);
}
