/*
 * String checks for forms, plus binders that toggle an invalid style class on UI Toolkit fields as
 * their values change. IsValidEmail applies a pattern, IsValidFolderName applies file-system
 * naming limits, and each binder runs its check on every value change.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine.UIElements;

namespace GarreDex.Core.Misc
{
    public static class Validator
    {
        public static bool IsValidEmail(string email)
        {
            Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.[\w\-]+)*(\.(\w){2,}))$", RegexOptions.IgnoreCase);

            return !string.IsNullOrEmpty(email) && regex.IsMatch(email);
        }

        public static bool IsNotNullAndEmpty(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static bool IsPassword(string password)
        {
            // Only presence is checked; any non-empty string passes.
            return !string.IsNullOrEmpty(password);
        }

        public static bool IsValidFolderName(string folderName)
        {
            // Rejects characters the platform forbids in file names, then names over 255
            // characters, names with a leading or trailing space, and reserved device names; any
            // other name passes.
            foreach (char c in folderName)
            {
                if (Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0)
                {
                    return false;
                }
            }

            int maxFolderNameLength = 255;
            if (folderName.Length > maxFolderNameLength)
            {
                return false;
            }

            if (folderName.StartsWith(" ") || folderName.EndsWith(" "))
            {
                return false;
            }

            // The pattern matches only the whole name, so CON is rejected but CON.txt and CONSOLE
            // are not.
            string pattern = @"^(CON|PRN|AUX|NUL|COM[1-9]|LPT[1-9])$";
            if (Regex.IsMatch(folderName, pattern, RegexOptions.IgnoreCase))
            {
                return false;
            }

            return true;
        }
    }

    public static class ValidatorBinder
    {
        private const string TEXT_FIELD_INVALID_STYLE_NAME = "text-field-invalid";
        private const string TOGGLE_INVALID_STYLE_NAME = "toggle-invalid";

        public static void BindValidationToTextField(TextField textField, Func<string, bool> validationFunc)
        {
            // The check runs only on later changes, so the style reflects the field's value only
            // after its first change.
            textField.RegisterValueChangedCallback(changeEvent =>
            {
                if (validationFunc(changeEvent.newValue))
                {
                    textField.RemoveFromClassList(TEXT_FIELD_INVALID_STYLE_NAME);
                }
                else
                {
                    textField.AddToClassList(TEXT_FIELD_INVALID_STYLE_NAME);
                }
            });
        }

        public static void BindValidationToToggle(Toggle toggle, bool value = true)
        {
            // The toggle counts as valid when its value equals the expected one; with the default
            // of true, unchecking it adds the invalid class.
            toggle.RegisterValueChangedCallback(changeEvent =>
            {
                if (toggle.value == value)
                {
                    toggle.RemoveFromClassList(TOGGLE_INVALID_STYLE_NAME);
                }
                else
                {
                    toggle.AddToClassList(TOGGLE_INVALID_STYLE_NAME);
                }
            });
        }
    }
}
