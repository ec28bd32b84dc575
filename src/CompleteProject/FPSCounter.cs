/*
 * Shows the average frame rate and the scene's total mesh vertex count on the attached Text,
 * recomputing both once every 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
 
namespace CompleteProject {
[RequireComponent(typeof(Text))]
public class FPSCounter : MonoBehaviour
{
	const float _fpsMeasurePeriod = 0.2f;
	private Text _textComponent;
	private string _fps;
 
	// measure average frames per second
	private float _accum = 0f;
	private float _frames = 0f;
	private float _timeleft;

	private int vertexsNum;
	private int trianglesNum;

	void Start()
	{
		_textComponent = GetComponent<Text>();
		_timeleft = _fpsMeasurePeriod;

	}
	
	void Update ()
	{
		_timeleft -= Time.deltaTime;
		// Scaled deltaTime divided into timeScale gives the real per-frame rate; e.g. frames at
		// 60, 60 and 30 FPS average 50.
		_accum += Time.timeScale/Time.deltaTime;
		++_frames;
		
		// Interval ended - update GUI text and start new interval
		if( _timeleft <= 0.0 )
		{
			_fps = System.String.Format("FPS: {0:F1}", _accum/_frames);
			UpdateSceneInfo();
			_timeleft = _fpsMeasurePeriod;
			_accum = 0.0f;
			_frames = 0;
		}
	}

	private void UpdateSceneInfo()
	{
		vertexsNum = 0;
		trianglesNum = 0;

		// This whole-scene search runs once per measuring interval, not every frame.
		MeshFilter[] array = FindObjectsOfType(typeof(MeshFilter)) as MeshFilter[];

		for(int i = 0; i < array.Length; i++)
		{
			vertexsNum += array[i].mesh.vertexCount;
		}
	}

	/// <summary>
	/// OnGUI can run several times a frame, so it only copies the cached values into the text.
	/// </summary>
	void OnGUI() {
		_textComponent.text = _fps + System.String.Format("\nVerts: {0}", vertexsNum);
	}
} 
}
