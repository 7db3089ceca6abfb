using System;

namespace App.Caching
{
	/// <summary>
	/// A type and the constructor arguments to create it with through Activator.CreateInstance.
	/// </summary>
	[Serializable]
	internal sealed class ActivatorSpec
	{
		internal Type type;

		internal object[] arguments;

		public ActivatorSpec(Type type)
			: this(type, null)
		{
		}

		public ActivatorSpec(Type type, object[] args)
		{
			this.type = type;
			arguments = args;
		}
	}
}
