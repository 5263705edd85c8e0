using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A fresh engine per test, with its persistent data in a temporary folder.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string Dir = Directory.CreateTempSubdirectory("rocket").FullName;

		protected EngineTest()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Dir);
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Dir, "app", "build", "Data"));
			EngineHost.LogToConsole = false;
			EngineHost.Reset();
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
		}

		protected static void Frames(float seconds, float deltaTime = 0.05f)
		{
			for (float time = 0; time < seconds; time += deltaTime)
				EngineHost.Frame(deltaTime);
		}

		/// <summary>
		/// Sets a serialized field, as a scene file does.
		/// </summary>
		protected static void Set(object component, string name, object value)
		{
			FieldInfo field = null;
			for (var type = component.GetType(); field == null; type = type.BaseType)
				field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(component, value);
		}
	}
}
