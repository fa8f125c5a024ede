using UnityEngine;

/// @ingroup Debugging
/// @brief Singleton object to handle debugging support in XTools
///
/// The debug support class defines debug-time behaviors and features. For
/// instance, test advertising and analytics.
///
[PrefabAttribute("GameEngineDebugSupport")]
public class GameEngineDebugSupport : GameEngineSingleton<GameEngineDebugSupport>
{

	/// @brief Debug Analytics
	public bool debugAnalytics;

	/// @brief Send analytics in Editor Mode
	public bool sendAnalyticsInEditorMode;

	/// @brief Limits the FPS while runing into the editor
	public int  limitFPSInEditor;

	/// @brief Applies debug preset actions at object creation time
	public void Awake()
	{
		// Zero or a negative value leaves the frame rate and vsync untouched.
		if (limitFPSInEditor > 0) {
			Application.targetFrameRate = limitFPSInEditor;
			// Unity ignores targetFrameRate while vsync is on, so vsync is switched off for the
			// cap to apply.
			QualitySettings.vSyncCount = 0;
		}
	}

}
