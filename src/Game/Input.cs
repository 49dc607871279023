/*
 * Turns keys read from the console into one frame of boolean flags, one per key, and finds each
 * flag's field by name through reflection. The reader thread calls Push, and the game thread calls
 * Reset for each frame. Reset clears every flag, then applies queued keys until one of them sets a
 * flag. While typing, printable characters and backspace edit ProgramState.typedString instead of
 * setting flags.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace Game
{
	/* Key flags for one frame. Keys come from the terminal's reader thread into a queue; Reset() moves them into the flags
	 */
	class Input
	{
		public bool aKey, bKey, cKey, dKey, eKey, fKey, gKey, hKey, iKey, jKey, kKey, lKey, mKey, nKey, oKey, pKey, qKey, rKey, sKey, tKey, uKey, vKey, wKey, xKey, yKey, zKey;
		public bool zeroKey, oneKey, twoKey, threeKey, fourKey, fiveKey, sixKey, sevenKey, eightKey, nineKey;
		public bool upKey, downKey, leftKey, rightKey, ctrlUpKey, ctrlDownKey, ctrlLeftKey, ctrlRightKey;
		public bool enterKey, escapeKey, spaceKey, backSpaceKey, gravKey;
		public bool f1Key, f2Key, f3Key, f4Key, f5Key, f6Key, f7Key, f8Key;

		/// <summary>
		/// Every public bool field counts as a flag. A name that Apply builds must match one of
		/// them as name + "Key", or GetField returns null and SetValue throws.
		/// </summary>
		private static readonly FieldInfo[] flags = Array.FindAll(typeof(Input).GetFields(BindingFlags.Public | BindingFlags.Instance), f => f.FieldType == typeof(bool));
		private static readonly string[] DIGITS = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

		private readonly ConcurrentQueue<ConsoleKeyInfo> keys = new ConcurrentQueue<ConsoleKeyInfo>();

		// Called by the reader thread
		public void Push(ConsoleKeyInfo key)
		{
			keys.Enqueue(key);
		}

		public bool GetAnyKey()
		{
			foreach (FieldInfo flag in flags)
				if ((bool) flag.GetValue(this))
					return true;
			return false;
		}

		// Clears the flags, then takes the next queued key unless the frame just cleared had one (keyLock's debounce)
		public void Reset()
		{
			// A frame with a key is followed by one frame with none, and queued keys wait: with a
			// and b queued, frame 1 sets aKey, frame 2 is empty and frame 3 sets bKey.
			bool hadKey = GetAnyKey();
			foreach (FieldInfo flag in flags)
				flag.SetValue(this, false);
			if (hadKey)
				return;
			ConsoleKeyInfo key;
			// Keys that set no flag, such as typed letters, are used up in this same loop.
			while (keys.TryDequeue(out key))
				if (Apply(key))
					return;
		}

		// Sets the key's flag, or edits the typed string while typing; true if a flag was set
		private bool Apply(ConsoleKeyInfo key)
		{
			bool ctrl = (key.Modifiers & ConsoleModifiers.Control) != 0;
			string name = null;
			switch (key.Key)
			{
				case ConsoleKey.UpArrow:    name = ctrl ? "ctrlUp" : "up"; break;
				case ConsoleKey.DownArrow:  name = ctrl ? "ctrlDown" : "down"; break;
				case ConsoleKey.LeftArrow:  name = ctrl ? "ctrlLeft" : "left"; break;
				case ConsoleKey.RightArrow: name = ctrl ? "ctrlRight" : "right"; break;
				case ConsoleKey.Enter:      name = "enter"; break;
				case ConsoleKey.Escape:     name = "escape"; break;
				case ConsoleKey.Backspace:  name = "backSpace"; break;
				default:
					if (key.Key >= ConsoleKey.F1 && key.Key <= ConsoleKey.F8)
						name = "f" + (key.Key - ConsoleKey.F1 + 1);
					break;
			}
			char c = char.ToLowerInvariant(key.KeyChar);
			if (c == '\r' || c == '\n')
				name = "enter";
			// Arrow and function keys still set their flags while typing; only unnamed printable
			// keys and backspace go into the text.
			if (ProgramState.typing && name != "enter" && name != "escape")
			{
				if (name == "backSpace")
				{
					if (ProgramState.typedString.Length > 0)
						ProgramState.typedString = ProgramState.typedString.Substring(0, ProgramState.typedString.Length - 1);
					return false;
				}
				if (name == null && !char.IsControl(key.KeyChar))
				{
					ProgramState.typedString += key.KeyChar;
					return false;
				}
			}
			if (name == null)
			{
				// The character is lowered, so Shift with a letter sets the same flag; any
				// character not handled here is dropped.
				if (c >= 'a' && c <= 'z')
					name = c.ToString();
				else if (c >= '0' && c <= '9')
					name = DIGITS[c - '0'];
				else if (c == ' ')
					name = "space";
				else if (c == '`')
					name = "grav";
				else
					return false;
			}
			typeof(Input).GetField(name + "Key").SetValue(this, true);
			return true;
		}
	}
}
