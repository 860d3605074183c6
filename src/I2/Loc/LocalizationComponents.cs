/*
 * Two UI components switch the active language through LocalizationManager. A button applies its
 * fixed language name only if that language exists. A dropdown lists every known language, selects
 * the current one and applies whatever the user picks.
 */
using UnityEngine;
using UnityEngine.UI;  // Needed for the Dropdown component
using UnityEngine.Events;
using System;

namespace I2.Loc
{
	#region Dropdown
	[AddComponentMenu("I2/Localization/SetLanguage Button")]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;
		void OnClick()
		{
			ApplyLanguage();
		}

		public void ApplyLanguage ()
		{
			if (LocalizationManager.HasLanguage (_Language))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}

	[AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : MonoBehaviour
	{
		void OnEnable()
		{
			var Dropdown = GetComponent<Dropdown>();
			if (Dropdown==null) 
				return;

			var CurLanguage = LocalizationManager.CurrentLanguage;
			if (LocalizationManager.Sources.Count==0)
				LocalizationManager.UpdateSources();
			var Languages = LocalizationManager.GetAllLanguages();
			
			Dropdown.ClearOptions ();
			Dropdown.AddOptions(Languages);
			Dropdown.value = Languages.IndexOf(CurLanguage);
			// Removing the listener before adding it keeps a single listener when the object is
			// enabled more than once.
			Dropdown.onValueChanged.RemoveListener(OnValueChanged);
			Dropdown.onValueChanged.AddListener(OnValueChanged);
		}

		void OnValueChanged (int index)
		{
			var Dropdown = GetComponent<Dropdown>();
			// A negative index falls back to the first option, both in the dropdown and as the
			// applied language.
			if (index<0)
			{
				index=0;
				Dropdown.value = index;
			}

			LocalizationManager.CurrentLanguage = Dropdown.options[index].text;
		}
	}

	#endregion
}
