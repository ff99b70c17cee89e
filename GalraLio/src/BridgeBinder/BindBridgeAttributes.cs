using System;

namespace BridgeBinder
{
	/// <summary>
	/// Marks a method to be subscribed to the event of that name on the paired object (see
	/// BindHelper.BindEvents).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class BindBridgeEventAttribute : Attribute
	{
		public string EventName { get; }

		public BindBridgeEventAttribute(string eventName)
		{
			EventName = eventName;
		}
	}

	/// <summary>
	/// Names, on a presenter, the logic facade type it is paired with by BridgeBinder.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class BindBridgeInterfaceAttribute : Attribute
	{
		public Type InterfaceType { get; }

		public BindBridgeInterfaceAttribute(Type interfaceType)
		{
			InterfaceType = interfaceType;
		}
	}

	/// <summary>
	/// Marks the method that BridgeBinder calls with the paired object once the pair is made.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class BindBridgeSubscribeAttribute : Attribute
	{
	}
}
