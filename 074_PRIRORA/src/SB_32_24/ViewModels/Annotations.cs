/*
 * Declares ten attribute classes that derive from AssignableControlAttribute and differ only in
 * the parameter-id type their constructor accepts. Each constructor passes its keyword string and
 * its id straight to the base class and adds no state or logic of its own.
 */
using System.ComponentModel.DataAnnotations;
using PRIRORA.SB_32_24;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace SB_32_24.ViewModels
{
	internal class FileSerializer : AssignableControlAttribute
	{
		/// <summary>
		/// The base constructor is picked at compile time by the static type of activeUserData, so
		/// the id type is the only thing that sets one attribute apart from another.
		/// </summary>
		public FileSerializer(string currentKeywords, AnalogueInputParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	internal class ReferenceService : AssignableControlAttribute
	{
		public ReferenceService(string currentKeywords, AnalogueOutputParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	internal class OptionsProvider : AssignableControlAttribute
	{
		public OptionsProvider(string currentKeywords, ChannelSwitchInputParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	/// <summary>
	/// ConditionTree and AssistantSettings are sealed and cannot be subclassed; the other eight
	/// classes can be.
	/// </summary>
	internal sealed class ConditionTree : AssignableControlAttribute
	{
		public ConditionTree(string currentKeywords, CompensatedAnalogueInputParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	internal sealed class AssistantSettings : AssignableControlAttribute
	{
		public AssistantSettings(string currentKeywords, CompensatedDeviceParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	internal class DirectoryScope : AssignableControlAttribute
	{
		public DirectoryScope(string currentKeywords, DanteModuleParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	/// <summary>
	/// DanteModuleWithSrcParameterId gets its own attribute separate from DirectoryScope, so the
	/// two id types are not interchangeable here.
	/// </summary>
	internal class ActivityDictionary : AssignableControlAttribute
	{
		public ActivityDictionary(string currentKeywords, DanteModuleWithSrcParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	internal class QueueToken : AssignableControlAttribute
	{
		public QueueToken(string currentKeywords, DeviceParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	internal class RegistryTree : AssignableControlAttribute
	{
		public RegistryTree(string currentKeywords, DigitalInputParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}

	internal class EditorDesigner : AssignableControlAttribute
	{
		public EditorDesigner(string currentKeywords, DigitalOutputParameterId activeUserData)
			: base(currentKeywords, activeUserData) { }
	}
}
