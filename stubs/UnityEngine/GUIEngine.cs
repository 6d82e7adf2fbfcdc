// The engine's part of the GUI stand-in: the frame's OnGUI pass, and what the start program's `screen`, `click` and
// `type` commands do with the recorded IMGUI screen and the live uGUI controls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly List<string> armedClicks = new List<string>();

		static partial void ResetGUI()
		{
			armedClicks.Clear();
			GUI.Reset();
			Event.current = new Event(EventType.Repaint, KeyCode.None);
		}

		static partial void RunGUI(ref bool handled)
		{
			handled = true;
			GUI.pendingClicks.AddRange(armedClicks);
			armedClicks.Clear();
			// Each key that went down or up in this frame comes as a pass of its own, as Unity sends one OnGUI an event;
			// the frame's last pass repaints, and its controls are the recorded screen.
			List<Event> events = Input.KeysDown().Select(k => new Event(EventType.KeyDown, k))
				.Concat(Input.KeysUp().Select(k => new Event(EventType.KeyUp, k))).ToList();
			events.Add(new Event(EventType.Repaint, KeyCode.None));
			foreach (Event e in events)
			{
				GUI.BeginPass();
				Event.current = e;
				CallOnGUI();
				GUI.EndPass();
			}
			GUI.pendingClicks.Clear();
		}

		// `click TEXT`: a control of the last IMGUI pass with that text reports a click in the next pass; else the
		// active, interactable uGUI button or toggle named TEXT (or labelled TEXT by its child Text) is clicked at once,
		// or an active dropdown's item TEXT is chosen. False when nothing has that text.
		public static bool Click(string text)
		{
			if (GUI.lastDrawn.Any(c => IsClickable(c) && (c.text == text || c.entries.Contains(text))))
			{
				armedClicks.Add(text);
				return true;
			}
			Selectable target = FindObjects(typeof(Selectable)).Cast<Selectable>()
				.FirstOrDefault(s => (s is Button || s is Toggle) && s.enabled && s.interactable && (s.name == text || Label(s) == text));
			if (target == null)
			{
				// An item of an open dropdown is chosen by its text.
				uGUI_Popup popup = FindObjects(typeof(uGUI_Popup)).Cast<uGUI_Popup>().FirstOrDefault(p => p.allItems.Contains(text));
				if (popup != null)
				{
					popup.SelectItem(popup.allItems.IndexOf(text));
				}
				return popup != null;
			}
			try
			{
				Button button = target as Button;
				Toggle toggle = target as Toggle;
				if (button != null)
				{
					button.onClick.Invoke();
				}
				else if (toggle.group == null || !toggle.isOn)
				{
					// A toggle that is on in a group stays on: the group keeps one toggle on.
					toggle.isOn = !toggle.isOn;
				}
			}
			catch (Exception e)
			{
				Report(e);
			}
			return true;
		}

		static bool IsClickable(GUIControl c)
		{
			return c.kind == "Button" || c.kind == "Toggle" || c.kind == "Toolbar" || c.kind == "SelectionGrid";
		}

		static string Label(Component c)
		{
			Text label = c.GetComponentInChildren<Text>();
			return label == null ? null : label.text;
		}

		// `type TEXT`: when the first word names an active uGUI input field, the rest is its new text; else the next
		// IMGUI text field drawn takes the whole text.
		public static void Type(string text)
		{
			string[] words = text.Split(new[] { ' ' }, 2);
			InputField field = FindObjects(typeof(InputField)).Cast<InputField>().FirstOrDefault(f => f.enabled && f.name == words[0]);
			if (field != null)
			{
				field.text = words.Length > 1 ? words[1] : "";
			}
			else
			{
				GUI.pendingText = text;
			}
		}

		// `screen`: the controls of the last IMGUI pass in drawing order, then the active uGUI controls and texts.
		public static List<string> ScreenLines()
		{
			List<string> lines = new List<string>();
			foreach (GUIControl c in GUI.lastDrawn)
			{
				lines.Add(c.kind + ": " + OneLine(c.text) + (c.window == null ? "" : " [" + c.window + "]") + (c.enabled ? "" : " (disabled)"));
			}
			Behaviour[] live = FindObjects(typeof(Behaviour)).Cast<Behaviour>().Where(b => b.enabled).ToArray();
			foreach (Button b in live.OfType<Button>())
			{
				lines.Add("uGUI Button: " + b.name + Labelled(b) + (b.interactable ? "" : " (disabled)"));
			}
			foreach (Toggle t in live.OfType<Toggle>())
			{
				lines.Add("uGUI Toggle: " + t.name + Labelled(t) + (t.isOn ? " on" : " off") + (t.interactable ? "" : " (disabled)"));
			}
			foreach (uGUI_Popup p in FindObjects(typeof(uGUI_Popup)).Cast<uGUI_Popup>().Where(p => p.allItems.Count > 0))
			{
				lines.Add("uGUI Popup: " + p.name + " \"" + p.allItems[p.GetSelectedIndex()] + "\"");
			}
			foreach (InputField f in live.OfType<InputField>())
			{
				lines.Add("uGUI InputField: " + f.name + " \"" + OneLine(f.text) + "\"");
			}
			foreach (Text t in live.OfType<Text>())
			{
				lines.Add("uGUI Text: " + t.name + " \"" + OneLine(t.text) + "\"");
			}
			return lines;
		}

		static string Labelled(Component c)
		{
			string label = Label(c);
			return label == null ? "" : " \"" + OneLine(label) + "\"";
		}

		static string OneLine(string text)
		{
			return text.Replace("\r", "").Replace("\n", " / ");
		}
	}
}
