// The engine's part of the GUI stand-in: the frame's OnGUI pass, and what the start program's `screen`, `click`,
// `type` and `slider` commands do with the recorded IMGUI screen and the live uGUI controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly List<KeyValuePair<string, int>> armedClicks = new List<KeyValuePair<string, int>>();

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
			GUI.pendingSlider = null;
		}

		// `click TEXT`: a control of the last IMGUI pass with that text reports a click in the next pass; else the
		// active, interactable uGUI button or toggle named TEXT (or labelled TEXT by its child Text) is clicked at once,
		// or an active dropdown's item TEXT is chosen. `TEXT #N` names the Nth of those with that text, in the order
		// that `screen` lists them. False when nothing has that text.
		public static bool Click(string text)
		{
			Match numbered = Regex.Match(text, @"^(.*) #([0-9]+)$");
			int nth = numbered.Success ? int.Parse(numbered.Groups[2].Value) : 1;
			text = numbered.Success ? numbered.Groups[1].Value : text;
			if (GUI.lastDrawn.Count(c => GUI.IsClickable(c) && (c.text == text || c.entries.Contains(text))) >= nth)
			{
				armedClicks.Add(new KeyValuePair<string, int>(text, nth));
				return true;
			}
			Selectable target = FindObjects(typeof(Selectable)).Cast<Selectable>()
				.Where(s => (s is Button || s is Toggle) && s.enabled && s.interactable && (s.name == text || Label(s) == text)).Skip(nth - 1).FirstOrDefault();
			if (target == null)
			{
				// An item of an open dropdown is chosen by its text.
				uGUI_Popup popup = FindObjects(typeof(uGUI_Popup)).Cast<uGUI_Popup>().Where(p => p.allItems.Contains(text)).Skip(nth - 1).FirstOrDefault();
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

		// `slider TEXT VALUE`: the first IMGUI slider of the last pass drawn after a control with that text (its label)
		// takes VALUE in the next pass. False when there is none.
		public static bool Slide(string text)
		{
			int space = text.LastIndexOf(' ');
			float value;
			if (space < 0 || !float.TryParse(text.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return false;
			}
			text = text.Substring(0, space);
			List<GUIControl> pass = GUI.lastDrawn;
			if (!Enumerable.Range(0, pass.Count).Any(i => pass[i].kind.EndsWith("Slider") && GUI.FollowsText(pass, i, text)))
			{
				return false;
			}
			GUI.pendingSlider = text;
			GUI.pendingSliderValue = value;
			return true;
		}

		static string Label(Component c)
		{
			Text label = c.GetComponentInChildren<Text>();
			return label == null ? null : label.text;
		}

		// `type TEXT`: when the first word names an active uGUI input field, the rest is its new text; else the next
		// IMGUI text field drawn takes the whole text. `TEXT #N` names the Nth of those fields, in the order that
		// `screen` lists them.
		public static void Type(string text)
		{
			Match numbered = Regex.Match(text, @"^(.*) #([0-9]+)$");
			int nth = numbered.Success ? int.Parse(numbered.Groups[2].Value) : 1;
			text = numbered.Success ? numbered.Groups[1].Value : text;
			string[] words = text.Split(new[] { ' ' }, 2);
			InputField field = FindObjects(typeof(InputField)).Cast<InputField>().Where(f => f.enabled && f.name == words[0]).Skip(nth - 1).FirstOrDefault();
			if (field != null)
			{
				field.text = words.Length > 1 ? words[1] : "";
			}
			else
			{
				GUI.pendingText = text;
				GUI.pendingTextField = nth;
			}
		}

		// `screen`: the level loaded, the controls of the last IMGUI pass in drawing order, then the active objects
		// that scripts show and hide (alerts, dialogs, screens) that hold no control, the active uGUI controls and texts,
		// then the shown GUITexts.
		public static List<string> ScreenLines()
		{
			List<string> lines = new List<string> { "Level: " + Application.loadedLevel + " " + Application.loadedLevelName };
			foreach (GUIControl c in GUI.lastDrawn)
			{
				lines.Add(c.kind + ": " + OneLine(c.text) + (c.window == null ? "" : " [" + c.window + "]") + (c.state == null ? "" : " " + c.state)
					+ (c.enabled ? "" : " (disabled)"));
			}
			foreach (GameObject go in LiveObjects().Where(g => g.switched && g.activeInHierarchy && !g.GetComponent<Selectable>() && !g.GetComponent<Text>() && !g.GetComponent<GUIText>()))
			{
				lines.Add("uGUI Shown: " + go.name);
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
				lines.Add("uGUI InputField: " + f.name + " \"" + OneLine(f.text) + "\"" + (f.colors.normalColor == Color.white ? "" : " " + f.colors.normalColor));
			}
			foreach (Text t in live.OfType<Text>())
			{
				lines.Add("uGUI Text: " + t.name + " \"" + OneLine(t.text) + "\"");
			}
			foreach (GUIText t in live.OfType<GUIText>())
			{
				lines.Add("GUIText: " + t.name + " \"" + OneLine(t.text ?? "") + "\"");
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
