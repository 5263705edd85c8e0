// Stand-in for the Unity engine (UnityEngine): camera, textures, sprites and the animator.
namespace UnityEngine
{
	public class Texture : Object
	{
		int _width, _height;

		public virtual int width
		{
			get => _width;
			set => _width = value;
		}

		public virtual int height
		{
			get => _height;
			set => _height = value;
		}
	}

	public class Sprite : Object
	{
	}

	public class Animator : Behaviour
	{
		public string LastTrigger { get; private set; }

		public void SetTrigger(string name)
		{
			LastTrigger = name;
		}
	}

	public struct WebCamDevice
	{
		public string name;
		public bool isFrontFacing;
		public Resolution[] availableResolutions;
	}

	// Serves the frame that the host puts before the camera (EngineHost.ShowToCamera).
	public class WebCamTexture : Texture
	{
		readonly int requestedWidth, requestedHeight;

		public WebCamTexture(string deviceName) : this(deviceName, 640, 480)
		{
		}

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
		{
			this.deviceName = deviceName;
			this.requestedWidth = requestedWidth > 0 ? requestedWidth : 640;
			this.requestedHeight = requestedHeight > 0 ? requestedHeight : 480;
		}

		public static WebCamDevice[] devices => EngineHost.Cameras ?? new WebCamDevice[0];
		public string deviceName { get; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// The angle is fixed at 0 and the update flag is true on every frame while playing, where
		/// Unity reports the camera's rotation and sets the flag only on frames with a new camera
		/// image.
		/// </summary>
		public int videoRotationAngle => 0;
		public bool didUpdateThisFrame => isPlaying;
		public override int width => isPlaying ? Size(true) : 16;
		public override int height => isPlaying ? Size(false) : 16;

		int Size(bool horizontal)
		{
			bool shown = EngineHost.CameraFrame(out int w, out int h) != null;
			return horizontal ? (shown ? w : requestedWidth) : (shown ? h : requestedHeight);
		}

		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void Stop() => isPlaying = false;

		public Color32[] GetPixels32()
		{
			var pixels = EngineHost.CameraFrame(out _, out _);
			return pixels != null ? (Color32[])pixels.Clone() : new Color32[requestedWidth * requestedHeight];
		}
	}
}
