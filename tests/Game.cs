using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the game for each test: the engine, the plug-ins and the scripts' static state; the log is captured.</summary>
public abstract class GameTest : IDisposable
{
	readonly StringWriter _Log = new StringWriter();
	readonly TextWriter _Out = Console.Out;

	protected GameTest()
	{
		Host.Reset();
		foreach (var type in typeof(ScoreTracker).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
		{
			foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			type.TypeInitializer?.Invoke(null, null);
		}
		Console.SetOut(_Log);
	}

	protected string Log { get { return _Log.ToString(); } }

	/// <summary>Sets a serialized field, as a scene file does.</summary>
	protected static T Set<T>(T target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return target; }
		}
		throw new ArgumentException(field);
	}

	protected static void Frames(int n) { for (var i = 0; i < n; i++) Host.Frame(); }

	public void Dispose() { Console.SetOut(_Out); }
}
