/*
 * Serializable holders for a per-platform value: flag, number or text. Each type also has fields
 * for other platforms, but get and set read and write only amazon when the build target is Amazon
 * and android for every other target. The editor variants stop there. The other variants can force
 * a value while running in the editor, and the string variant substitutes fallback for empty text.
 * Every get and set dereferences GameEngine.buildConfiguration, so it must be set before the first
 * call.
 */
using UnityEngine;
using System;

[Serializable]
public class PlatformSpecificEditorBool {
	public bool iOS;
	public bool android;
	public bool amazon;
	public bool webGL;
	public bool macOS;
	public bool windows;
	public bool xboxOne;

	/// <summary>
	/// For any target other than Amazon, including iOS or Windows10, the android field is returned.
	/// </summary>
	public bool get() {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			return amazon;
		} else {
			return android;
		}
	}

	/// <summary>
	/// The write goes to the same field that get reads, so set followed by get returns the value.
	/// </summary>
	public void set(bool value) {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			amazon = value;
		} else {
			android = value;
		}
	}
}

[Serializable]
public class PlatformSpecificEditorInt {
	public int iOS;
	public int android;
	public int amazon;
	public int webGL;
	public int macOS;
	public int windows;
	public int xboxOne;

	public int get() {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			return amazon;
		} else {
			return android;
		}
	}

	public void set(int value) {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			amazon = value;
		} else {
			android = value;
		}
	}
}

[Serializable]
public class PlatformSpecificEditorString {
	[Multiline]
	public string iOS = string.Empty;
	[Multiline]
	public string android = string.Empty;
	[Multiline]
	public string amazon = string.Empty;
	[Multiline]
	public string webGL = string.Empty;
	[Multiline]
	public string macOS = string.Empty;
	[Multiline]
	public string windows = string.Empty;
	[Multiline]
	public string xboxOne = string.Empty;

	public string get() {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			return amazon;
		} else {
			return android;
		}
	}

	public void set(string value) {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			amazon = value;
		} else {
			android = value;
		}
	}
}

[Serializable]
public class PlatformSpecificBool {
	public bool iOS;
	public bool android;
	public bool amazon;
	public bool webGL;
	public bool macOS;
	public bool windows;
	public bool xboxOne;

	public bool overrideInsideEditor;
	public bool overrideInsideEditorValue;

	public bool get() {
		// Inside the editor with overrideInsideEditor on, the platform fields are ignored
		// completely.
		if (Application.isEditor && overrideInsideEditor) {
			return overrideInsideEditorValue;
		}

		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			return amazon;
		} else {
			return android;
		}
	}

	/// <summary>
	/// set ignores the editor override. In the editor with the override on, a written value is
	/// stored but get keeps returning overrideInsideEditorValue.
	/// </summary>
	public void set(bool value) {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			amazon = value;
		} else {
			android = value;
		}
	}
}

[Serializable]
public class PlatformSpecificInt {
	public int iOS;
	public int android;
	public int amazon;
	public int webGL;
	public int macOS;
	public int windows;
	public int xboxOne;

	public bool overrideInsideEditor;
	public int overrideInsideEditorValue;

	/// <summary>
	/// Same order as the bool variant: the editor override first, then amazon for Amazon targets,
	/// then android for all other targets.
	/// </summary>
	public int get() {
		if (Application.isEditor && overrideInsideEditor) {
			return overrideInsideEditorValue;
		}

		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			return amazon;
		} else {
			return android;
		}
	}

	public void set(int value) {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			amazon = value;
		} else {
			android = value;
		}
	}
}

[Serializable]
public class PlatformSpecificString {
	public bool overrideInsideEditor;

	[Multiline]
	public string fallback = string.Empty;
	[Multiline]
	public string iOS = string.Empty;
	[Multiline]
	public string android = string.Empty;
	[Multiline]
	public string amazon = string.Empty;
	[Multiline]
	public string webGL = string.Empty;
	[Multiline]
	public string macOS = string.Empty;
	[Multiline]
	public string windows = string.Empty;
	[Multiline]
	public string xboxOne = string.Empty;
	[Multiline]
	public string overrideInsideEditorValue = string.Empty;

	public string get() {
		if (Application.isEditor && overrideInsideEditor) {
			// An empty override falls back too. In the editor with override on,
			// overrideInsideEditorValue "" and fallback "x", the result is "x".
			if (overrideInsideEditorValue.Length == 0) {
				return fallback;
			} else {
				return overrideInsideEditorValue;
			}
		}

		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			if (amazon.Length == 0) {
				return fallback;
			} else {
				return amazon;
			}
		} else {
			// With target iOS, android "" and fallback "x", get returns "x". When android is "y",
			// it returns "y".
			if (android.Length == 0) {
				return fallback;
			} else {
				return android;
			}
		}
	}

	/// <summary>
	/// Writing an empty string makes the next get return fallback instead of "".
	/// </summary>
	public void set(string value) {
		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			amazon = value;
		} else {
			android = value;
		}
	}
}
