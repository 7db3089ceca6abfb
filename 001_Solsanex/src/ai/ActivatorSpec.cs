using System;

namespace ai
{
	/// <summary>
	/// A type and the constructor arguments to create it with through Activator.CreateInstance.
	/// </summary>
	[Serializable]
	internal sealed class ActivatorSpec
	{
		internal Type byh;

		internal object byi;

		public ActivatorSpec(Type type)
			: this(type, null)
		{
		}

		public ActivatorSpec(Type type, object[] args)
		{
			byh = type;
			byi = args;
		}
	}
}
