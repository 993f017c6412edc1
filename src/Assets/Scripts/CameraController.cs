/*
 * Moves the camera toward the player each frame along x only, keeping its other two coordinates
 * from the start. It also eases the orthographic size, at zoomSpeed per second, toward the value
 * last passed to SetOrthographicSize.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public static CameraController Instance { get; internal set; }

	public float followSpeed = 2.0f;
	public float zoomSpeed = 2.0f;

	private Camera cam;
	private Vector3 offset;
	private float orthographicSize;

	void Awake () {
		Instance = this;
		cam = GetComponent<Camera>();
		// The player starts at the origin: the camera keeps the offset it starts with.
		offset = transform.position;
		orthographicSize = cam.orthographicSize;
	}

	// Update is called once per frame
	void Update () {
		// Lerps by followSpeed × deltaTime: at 2 and a 1/30 frame, each frame closes about a
		// fifteenth of the gap.
		if (PlayerHuman.Instance)
			transform.position = Vector3.Lerp(transform.position, FollowPosition(), followSpeed * Time.deltaTime);

		cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, orthographicSize, zoomSpeed * Time.deltaTime);
	}

	Vector3 FollowPosition () {
		Vector3 position = offset;
		position.x += PlayerHuman.Instance.transform.position.x;
		return position;
	}

	/// <summary>
	/// Needs PlayerHuman.Instance to be set, since FollowPosition reads it.
	/// </summary>
	public void SnapToFollowPosition () {
		transform.position = FollowPosition();
	}

	public void SetOrthographicSize (float size) {
		orthographicSize = size;
	}
}
