// Stand-in for Unity's script attributes. RequireComponent is honoured by AddComponent and SerializeField
// by Instantiate (a private field so marked is copied as a public one is); the others are editor hints
// with no effect here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly List<Type> types = new List<Type>();

		public RequireComponent(Type requiredComponent) { types.Add(requiredComponent); }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { types.Add(requiredComponent2); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
