// The Unity editor's part in the scenes the tests build: a script's serialized references that the scene leaves unset
// are filled as the editor's hierarchy has them (see Fill).
using System;
using System.Reflection;
using UnityEngine;

public static class EditorFill
{
	/// <summary>A new object under the parent at its origin; a UI object (with a RectTransform) when rect.</summary>
	public static GameObject Child(Transform parent, string name, bool rect)
	{
		GameObject child = new GameObject(name);
		if(rect)
		{
			child.AddComponent<RectTransform>();
		}
		child.transform.SetParent(parent, false);
		return child;
	}

	/// <summary>The component; a uGUI button (ButtonController) comes with its Image, the graphic it is clicked on.</summary>
	public static Component Add(GameObject g, Type type)
	{
		Component added = g.AddComponent(type);
		if(type == typeof(CALRALIO.MainScene.ButtonController))
		{
			g.AddComponent<UnityEngine.UI.Image>();
		}
		return added;
	}

	/// <summary>
	/// Sets each serialized reference of the script still unset: a child object named after the field (see Child) holding
	/// a component of the field's type, itself filled the same way; arrays left unset are empty.
	/// </summary>
	public static void Fill(Component script, bool rect, int depth = 0)
	{
		for(Type type = script.GetType(); type.IsSubclassOf(typeof(MonoBehaviour)); type = type.BaseType)
		{
			foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type fieldType = field.FieldType;
				if(field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))
					|| field.GetValue(script) != null)
				{
					continue;
				}
				if(fieldType.IsArray)
				{
					field.SetValue(script, Array.CreateInstance(fieldType.GetElementType(), 0));
				}
				else if(fieldType == typeof(GameObject))
				{
					field.SetValue(script, Child(script.transform, field.Name, rect));
				}
				else if(typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && depth < 5)
				{
					Component value = Add(Child(script.transform, field.Name, rect), fieldType);
					field.SetValue(script, value);
					Fill(value, rect, depth + 1);
				}
			}
		}
	}
}
