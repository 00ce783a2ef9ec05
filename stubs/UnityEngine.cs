// Stand-in for the Unity engine (3.5 API): objects, components and messages as the scripts use them,
// and Engine.FixedStep, which the console host and the tests call to run one fixed step of engine time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		/// <summary>
		/// A plain per-object value here; Unity's position is in world space and moves with the
		/// parent.
		/// </summary>
		public Vector3 position;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Transform FindChild(string name) => children.FirstOrDefault(child => child.gameObject.name == name);
		public IEnumerator GetEnumerator() => children.GetEnumerator();
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(this, routine);
		}

		internal bool Call(string method, object value = null)
		{
			var found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			found?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, found.GetParameters().Length == 0 ? null : new[] { value }, null);
			return found != null;
		}
	}

	public class GameObject
	{
		public string name;
		public Transform transform;
		List<Component> components = new List<Component>();
		bool isActive = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		IEnumerable<MonoBehaviour> Behaviours => components.OfType<MonoBehaviour>().ToList();

		public bool active
		{
			get { return isActive; }
			set
			{
				if (isActive == value)
				{
					return;
				}
				isActive = value;
				foreach (var behaviour in Behaviours)
				{
					behaviour.Call(value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform)
			{
				child.gameObject.SetActiveRecursively(state);
			}
			active = state;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Engine.behaviours.Add(behaviour);
				// Awake runs at once, even on an inactive object; Unity defers Awake until the
				// object is first activated.
				behaviour.Call("Awake");
				if (active)
				{
					behaviour.Call("OnEnable");
				}
			}
			return component;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Searches inactive children too; Unity's GetComponentInChildren returns components only
		/// from active objects.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component =>
			GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

		public void SendMessage(string method, object value = null)
		{
			if (active && !Behaviours.Select(behaviour => behaviour.Call(method, value)).ToList().Contains(true))
			{
				Debug.Log("SendMessage " + method + " has no receiver!");
			}
		}
	}

	public static class Engine
	{
		static float time;
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();

		public static void Reset()
		{
			behaviours.Clear();
			coroutines.Clear();
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				coroutines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
			}
		}

		public static void FixedStep()
		{
			time += 0.02f;
			foreach (var behaviour in behaviours.Where(behaviour => behaviour.gameObject.active).ToList())
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					behaviour.Call("Start");
				}
				behaviour.Call("FixedUpdate");
			}
			foreach (var coroutine in coroutines.Where(coroutine => coroutine.at <= time).ToList())
			{
				coroutines.Remove(coroutine);
				// A coroutine whose owner is inactive is dropped only when it falls due, and it
				// resumes if the owner is active again by then; Unity stops an object's coroutines
				// when the object is deactivated.
				if (coroutine.owner.gameObject.active)
				{
					Resume(coroutine.owner, coroutine.routine);
				}
			}
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black => new Color(0f, 0f, 0f);
		public static Color operator *(Color color, float f) => new Color(color.r * f, color.g * f, color.b * f, color.a * f);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public static class Mathf
	{
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int RoundToInt(float f) => (int)Math.Round(f);
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static float value => (float)random.NextDouble();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		/// <summary>
		/// A settable field here; Unity's persistentDataPath is read-only.
		/// </summary>
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "rpg");
	}

	public class TextAsset
	{
		public string text;
	}

	public static class Resources
	{
		public static TextAsset Load(string path)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
		}
	}
}
