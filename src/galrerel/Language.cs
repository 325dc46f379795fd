using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace galrerel {

	/// <summary>
	/// The translation table. Load reads a TextAsset from Resources (the game loads "Localization")
	/// with one entry per line:
	///
	///     KEY=Text
	///
	/// Everything after the first '=' is the text; "\n" in it stands for a line break. Blank lines
	/// and lines starting with '#' are skipped, and a later entry for the same key replaces the
	/// earlier one. A text can hold parameters written as {name}, which GetStringWithParams fills
	/// in. Get returns the key itself for a key the table lacks, so text that is already
	/// translated passes through unchanged.
	/// </summary>
	public static class Language {

		public const string DEFAULT_RESOURCE_NAME = "Localization";

		private static Dictionary<string, string> mTexts = null;

		/// <summary>
		/// Loads the table resourceName. With a language code (e.g. "de") the table
		/// "resourceName_code" is preferred when it exists; null means the default table.
		/// Returns false when no table was found, which leaves Get answering with the keys.
		/// </summary>
		public static bool Load(string resourceName, string language = null) {
			if (string.IsNullOrEmpty(resourceName)) {
				resourceName = DEFAULT_RESOURCE_NAME;
			}

			TextAsset table = null;
			if (!string.IsNullOrEmpty(language)) {
				table = Resources.Load<TextAsset>(resourceName + "_" + language);
			}
			if (table == null) {
				table = Resources.Load<TextAsset>(resourceName);
			}

			mTexts = new Dictionary<string, string>();

			if (table == null) {
				Debug.LogWarning("Language: translation table \"" + resourceName + "\" not found.");
				return false;
			}

			Parse(table.text, mTexts);
			return true;
		}

		/// <summary>
		/// The text for key, or key itself when the table has no such entry. Before any Load the
		/// default table is loaded, so a script that asks early still gets its text.
		/// </summary>
		public static string Get(string key) {
			if (string.IsNullOrEmpty(key)) {
				return string.Empty;
			}

			EnsureLoaded();

			string text;
			if (mTexts.TryGetValue(key, out text)) {
				return text;
			}
			return key;
		}

		/// <summary>
		/// The text for key with {paramName} replaced by value.
		/// </summary>
		public static string GetStringWithParams(string key, string paramName, string value) {
			return ReplaceParam(Get(key), paramName, value);
		}

		/// <summary>
		/// The text for key with every {name} of the dictionary replaced by its value.
		/// </summary>
		public static string GetStringWithParams(string key, Dictionary<string, string> parameters) {
			string text = Get(key);
			if (parameters != null) {
				foreach (KeyValuePair<string, string> pair in parameters) {
					text = ReplaceParam(text, pair.Key, pair.Value);
				}
			}
			return text;
		}

		/// <summary>
		/// keyAndParams[0] is the key, followed by name/value pairs: { key, name1, value1, ... }.
		/// A name without a value is replaced by an empty string.
		/// </summary>
		public static string GetStringWithParams(string[] keyAndParams) {
			if (keyAndParams == null || keyAndParams.Length == 0) {
				return string.Empty;
			}

			string text = Get(keyAndParams[0]);
			for (int i = 1; i < keyAndParams.Length; i += 2) {
				string value = (i + 1 < keyAndParams.Length) ? keyAndParams[i + 1] : string.Empty;
				text = ReplaceParam(text, keyAndParams[i], value);
			}
			return text;
		}

		private static void EnsureLoaded() {
			if (mTexts == null) {
				Load(DEFAULT_RESOURCE_NAME, null);
			}
		}

		private static string ReplaceParam(string text, string paramName, string value) {
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(paramName)) {
				return text;
			}
			return text.Replace("{" + paramName + "}", value ?? string.Empty);
		}

		private static void Parse(string content, Dictionary<string, string> target) {
			if (string.IsNullOrEmpty(content)) {
				return;
			}

			string[] lines = content.Split(new char[] { '\n' });
			for (int i = 0; i < lines.Length; i++) {
				string line = lines[i].TrimEnd('\r');
				if (line.Length > 0 && line[0] == '\uFEFF') {
					line = line.Substring(1);
				}

				string trimmed = line.Trim();
				if (trimmed.Length == 0 || trimmed[0] == '#') {
					continue;
				}

				int separator = line.IndexOf('=');
				if (separator <= 0) {
					continue;
				}

				string key = line.Substring(0, separator).Trim();
				if (key.Length == 0) {
					continue;
				}

				target[key] = Unescape(line.Substring(separator + 1));
			}
		}

		private static string Unescape(string text) {
			if (text.IndexOf('\\') < 0) {
				return text;
			}

			StringBuilder builder = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length) {
					char next = text[i + 1];
					if (next == 'n') {
						builder.Append('\n');
						i++;
						continue;
					}
					if (next == '\\') {
						builder.Append('\\');
						i++;
						continue;
					}
				}
				builder.Append(c);
			}
			return builder.ToString();
		}
	}
}
