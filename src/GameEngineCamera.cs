using UnityEngine;

/// @ingroup Camera
/// @brief GameEnigine Camera extends the engine Camera and allows the automatic computation
/// of the most appropriate lens settings with different device formats.
///
/// The usual approach of setting the camera lens is to set the vertical field
/// of view to some value (usually 60deg) and let the camera engine compute the
/// horizontal field of view the adpat to the generic device display size.
///
/// With a fixed vertical field of view, a narrower display format shows a
/// smaller horizontal area of the scene, so part of the scene is not displayed.
///
/// GameEngineCamera solves this issue by automatically recomputes the vertical
/// FOV for the new format to guarantee that the horizontal area designed for
/// the design-time display size is kept on all devices.
[PrefabAttribute]
public class GameEngineCamera : GameEngineSingleton<GameEngineCamera>
{
	private float hFOVInRads;

	/// @brief Vertical FOV in degrees
	/// @details Setup the vertical field of view in degrees (ex. 60).
	public float designTimeVerticalFieldOfView = 60;

	// @brief Setup the width and height design time display
	public int designTimeWidth = 1136;
	public int designTimeHeight = 640;
	
	
	public void Awake()
	{
	}

	/// @brief Recomputes the vertical FOV for changes in the screen resolution.
	public void UpdateCameraFOV_VerticalMinus(Camera camera = null)
	{
		// Horizontal FOV angle based on the requested vertical FOV angle and
		// the design-time aspect ratio.
		float aspectRatio = (float)designTimeWidth / (float)designTimeHeight;
		float FOVangle = designTimeVerticalFieldOfView * Mathf.Deg2Rad;

		// Horizontal FOV that the design-time format shows. Example: 60 degrees vertical at
		// 1136x640 (aspect 1.775) gives 2*atan(tan(30°)*1.775) ≈ 91.4 degrees horizontal.
		hFOVInRads = 2 * Mathf.Atan(Mathf.Tan(FOVangle / 2) * aspectRatio);

		// Vertical FOV as per current aspect ratio
		aspectRatio = (float)Screen.width / (float)Screen.height;
		// The vertical FOV is recomputed so the same horizontal FOV fits the current screen.
		// Example: at 4:3 (aspect 1.333) the 91.4 degrees above give about 75.1 degrees vertical.
		FOVangle = 2 * Mathf.Atan(Mathf.Tan(hFOVInRads / 2) / aspectRatio);
		
		Debug.Log("GameEngineCamera: Screen resolution change. Recomputing aspect ratio (" + aspectRatio + ") and field of view (" + FOVangle * Mathf.Rad2Deg + ")");

		Debug.Log("GameEngineCamera: Orientation " + Screen.orientation + " w/h: " + Screen.width + "/" + Screen.height);

		// if a specific camera isn't specified, then update that FOV for all cameras
		if (camera == null) {
			// With no camera given, every active Camera in the scene gets the same vertical FOV.
			Object[] cameras = FindObjectsOfType (typeof(Camera));
			foreach (Camera cam in cameras) {
				cam.fieldOfView = FOVangle * Mathf.Rad2Deg;
			}

			return;
		}

		camera.fieldOfView = FOVangle * Mathf.Rad2Deg;
	}
}
