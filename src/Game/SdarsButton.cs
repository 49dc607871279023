/*
 * Describes a button of the Sdars bar by id, text key, key and visibility, with helpers that
 * decide whether it can be used, whether it shows and how wide it draws.
 */
namespace Game
{
	class SdarsButton
	{
		public readonly short Id;
		public readonly string Name;
		public readonly char Key;
		public readonly byte Visibility;

		/// <summary>
		/// Leaves Name null, Key '\0' and Visibility 0.
		/// </summary>
		public SdarsButton(short id)
		{
			Id = id;
		}

		public SdarsButton(short id, string name, char key, byte visibility = Sdars.ALWAYS_ON)
		{
			Id = id;
			Name = name;
			Key = key;
			Visibility = visibility;
		}

		public static bool ButtonAvailable(SdarsButton button)
		{
			if (button.Id == Sdars.DIVIDER)
			{
				return false;
			}
			// Dynamic buttons index Sdars.availableActions by Id, so Id must lie within that
			// array.
			if (button.Visibility == Sdars.DYNAMIC_ON || button.Visibility == Sdars.HIDDEN_DYNAMIC_ON)
			{
				return Sdars.availableActions[button.Id];
			}
			return true;
		}

		public static bool IsHidden(SdarsButton button)
		{
			return button.Visibility == Sdars.HIDDEN_ON || button.Visibility == Sdars.HIDDEN_DYNAMIC_ON;
		}

		// The glyph shown for the button's key
		public static string GetKeyLabel(SdarsButton button)
		{
			switch (button.Key)
			{
				case ' ': return "⏎";
				case '≤': return "⌫";
				case 'X': return "L";
				default: return button.Key.ToString().ToUpperInvariant();
			}
		}

		// Visible width: key glyph, a space, the label, and one cell of padding at each end
		public static int GetWidth(SdarsButton button)
		{
			if (button.Id == Sdars.DIVIDER || IsHidden(button))
			{
				return 0;
			}
			// Key 'a' with a four-letter text gives 1 + 1 + 4 + 2 = 8.
			return GetKeyLabel(button).Length + 1 + ProgramState.language.GetText(button.Name).Length + 2;
		}
	}
}
