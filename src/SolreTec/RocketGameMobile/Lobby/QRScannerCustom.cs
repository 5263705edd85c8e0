using System;
using System.Collections;
using ZXing;
using Easy_QRCode.Scanner.QRCode_Scanner;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
namespace SolreTec.RocketGameMobile.Lobby
{
	/// <summary>
	/// MODDED VERSION of the QR_Scanner that searches for and decodes any QRCode in its vision.
	/// </summary>
	public partial class QrScannerCustom : MonoBehaviour
	{
		public DeviceCamera deviceCamera;
		public bool HideWhenQRCodeIsFound;
		
		bool IE_Start_Running = false;
		BarcodeReader barcodeReader;
		bool QRCode_Found;
		
		[SerializeField] RawImage CameraFeed;
		WebCamTexture VideoStream;
		[SerializeField] GameObject GO_Reticle;
		[SerializeField] private GameObject _errorPermissionContent;
		private float aspectRatio = 1f;
		private float rotationZ;

		/// <summary>
		/// Turns on the search flag that gates pause and focus handling, saves the frame rate so
		/// OnDisable can restore it, and clears the found flag so scanning starts fresh.
		/// </summary>
		private void OnEnable()
		{
			isSearchingForQrCodes_Active = true;
			
			Saved_targetFrameRate = Application.targetFrameRate;
			Application.targetFrameRate = 60;

			QRCode_Found = false;
			StartCoroutine(IE_Start());
		}

		/// <summary>
		/// Clearing IE_Start_Running here matters because StopAllCoroutines can end IE_Start before
		/// it resets the flag itself, which would block the next start.
		/// </summary>
		private void OnDisable()
		{
			isSearchingForQrCodes_Active = false;
			IE_Start_Running = false;
			
			Application.targetFrameRate = Saved_targetFrameRate;

			// Stop the video stream
			if (VideoStream != null)
			{
				VideoStream.Stop();
			}

			if (GO_Reticle != null)
			{
				GO_Reticle.SetActive(false);
			}

			StopAllCoroutines();
		}
		
		/// <summary>
		/// Camera feed being available is /binary
		/// We either pause or play it back
		/// </summary>
		/// <param name="pauseStatus"></param>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (!isSearchingForQrCodes_Active)
			{
				return;
			}
			
			if (pauseStatus)
			{
				if (VideoStream != null && VideoStream.isPlaying)
				{
					VideoStream.Pause();
				}
				
				return;
			}
			
			if (VideoStream != null && !VideoStream.isPlaying)
			{
				VideoStream.Play();
			}
				
			// Toggling the object off and on runs OnDisable then OnEnable, which stops the stream
			// and restarts the whole permission and setup sequence after a resume.
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
				gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Camera feed being available is /binary
		/// We either resume playing from previous/launch
		/// </summary>
		/// <param name="hasFocus"></param>
		private void OnApplicationFocus(bool hasFocus)
		{
			// Permission is checked before the search-flag guard so the error panel updates on
			// focus even while scanning is inactive.
			if (hasFocus)
			{
				CheckCameraPermission();
			}
			
			if (!isSearchingForQrCodes_Active)
			{
				return;
			}
			
			if (hasFocus)
			{
				if (VideoStream != null && !VideoStream.isPlaying)
				{
					VideoStream.Play();
				}
			}
			else
			{
				if (VideoStream != null && VideoStream.isPlaying)
				{
					VideoStream.Pause();
				}
			}
		}
		
		private void OnDestroy()
		{
			StopAllCoroutines();
			if (VideoStream != null)
			{
				if (VideoStream.isPlaying)
				{
					VideoStream.Stop();
				}
					
				VideoStream = null;
			}

			QRCode_Found = false;
			IE_Start_Running = false;
			
			Please_UpdateVideoStreamDisplay = true;
		}
		
		/// <summary>
		/// Returns the webcam authorization state; with p_enableError the error panel is shown
		/// exactly when permission is missing.
		/// </summary>
		private bool CheckCameraPermission(bool p_enableError = true)
		{
			// Check if user has granted permission
			var authorizationStatus = Application.HasUserAuthorization(UserAuthorization.WebCam);

			if (p_enableError)
			{
				_errorPermissionContent.SetActive(!authorizationStatus);
			}
			
			return authorizationStatus;
		}

		IEnumerator IE_Start()
		{
			// Guard against overlapping starts, since OnEnable and ResetCamera can both launch
			// this coroutine.
			if (!IE_Start_Running)
			{
				IE_Start_Running = true;

				Please_UpdateVideoStreamDisplay = true;

				// Request permission for accessing Camera
				yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
		    
				// Verify that user has granted permission for using the camera
				var authorizationStatus = CheckCameraPermission();
				
				// If user grated her/his authorization initialize the camera
				// Otherwise scanning is not possible
				if (authorizationStatus)
				{
					Log("WebCam authorization granted, initializing camera");
					// The reader is created only after permission, so IE_Find_QRCode must never
					// run before this point.
					barcodeReader = new BarcodeReader();
					yield return StartCoroutine(SetUpVideoStream());

					// Set up the Reticle
					if (GO_Reticle != null)
					{
						GO_Reticle.SetActive(true);
					}


					// Wait for a new image capture
					yield return new WaitForSeconds(1);

					// Start the QRcode searching
					StartCoroutine(IE_Find_QRCode());
				}
				else
				{
					LogError("WebCam authorization denied");
				}
				
				// Also reached when permission is denied, so a later OnEnable or ResetCamera can
				// try again.
				IE_Start_Running = false;
			}
		}

		/// <summary>
		/// Polls about every 0.1 s until a code is found; with HideWhenQRCodeIsFound off it clears
		/// the flag after a 1 s pause so the same code is not reported every poll.
		/// </summary>
		IEnumerator IE_Find_QRCode()
		{
			while (!QRCode_Found)
			{
				if (VideoStream != null && VideoStream.isPlaying && !QRCode_Found && CheckCameraPermission()) // check if the video stream is playing and if the QR code is not found yet
				{
					string res = "";

					try
					{
						var result = barcodeReader.Decode(VideoStream.GetPixels32(), VideoStream.width, VideoStream.height);

						// A frame without a code yields null, mapped to an empty string so the
						// length check below treats it as "nothing found".
						res = result?.Text ?? "";
					}
					catch (Exception e)
					{
						res = "";
						LogError("Error while decoding the QR Code: " + e.Message);
					}

					if (res.Length > 0)
					{
						Log("Decoded QR Code: " + res);
						QRCode_Found = true;

						// Send the decoded text to the subscribers
						Model.EventManager.Invoke("OnQrCodeScanResult", res);
						Fsm.Invoke("OnQrCodeScanResult", res);

						// Hide the scanner if needed
						if (HideWhenQRCodeIsFound)
						{
							VideoStream.Stop();
							// One frame passes before deactivating, giving Stop time to take
							// effect; deactivation then runs OnDisable.
							yield return null; // wait for the video stream stop to be effective

							Log("A QR Code has been found, we stop the video stream and deactivate the gameObject");
							gameObject.SetActive(false);
						}
						else
						{
							yield return new WaitForSeconds(1.0f);
							QRCode_Found = false;
						}
					}
				}

				yield return new WaitForSeconds(.1f);
			}
		}

		/// <summary>
		/// Reads VideoStream without a null check when no redraw is pending, so that state must
		/// only exist after UpdateVideoStreamDisplay ran on a live stream.
		/// </summary>
		void FixedUpdate()
		{
			if (!Please_UpdateVideoStreamDisplay)
			{
				// Any change in stream size, rotation or in the layout of the feed or its parent
				// requests a redraw on the next step.
				if (
					VideoStream.videoRotationAngle != Saved_VideoStream_RotationAngle
					|| VideoStream.width != Saved_VideoStream_Width
					|| VideoStream.height != Saved_VideoStream_Height
					|| CameraFeed.gameObject.GetComponent<RectTransform>().localScale != Saved_Raw_RT_LocalScale
					|| CameraFeed.gameObject.GetComponent<RectTransform>().sizeDelta != Saved_Raw_RT_SizeDelta
					|| CameraFeed.gameObject.GetComponent<RectTransform>().localEulerAngles != Saved_Raw_RT_LocalEulerAngles
					|| CameraFeed.gameObject.GetComponent<RectTransform>().anchoredPosition != Saved_Raw_RT_AnchoredPosition 
					|| CameraFeed.rectTransform.offsetMin.x != Saved_Raw_RT_offsetMinX
					|| CameraFeed.rectTransform.offsetMax.x != Saved_Raw_RT_offsetMaxX
					|| CameraFeed.rectTransform.offsetMax.y != Saved_Raw_RT_offsetMaxY
					|| CameraFeed.rectTransform.offsetMin.y != Saved_Raw_RT_offsetMinY
					|| CameraFeed.rectTransform.rect.size != Saved_Raw_RT_Size
					|| CameraFeed.rectTransform.rect.width != Saved_Raw_RT_Width
					|| CameraFeed.rectTransform.rect.height != Saved_Raw_RT_Height
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().localScale != Saved_Parent_RT_LocalScale
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta != Saved_Parent_RT_SizeDelta
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().localEulerAngles != Saved_Parent_RT_LocalEulerAngles
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().anchoredPosition != Saved_Parent_RT_AnchoredPosition 
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().offsetMin.x != Saved_Parent_RT_offsetMinX
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().offsetMax.x != Saved_Parent_RT_offsetMaxX
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().offsetMax.y != Saved_Parent_RT_offsetMaxY
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().offsetMin.y != Saved_Parent_RT_offsetMinY
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().rect.size != Saved_Parent_RT_Size
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().rect.width != Saved_Parent_RT_Width
					|| CameraFeed.transform.parent.gameObject.GetComponent<RectTransform>().rect.height != Saved_Parent_RT_Height
				)
				{
					Please_UpdateVideoStreamDisplay = true;
				}
			}
			else if (VideoStream != null && VideoStream.isPlaying && CheckCameraPermission())
			{
				UpdateVideoStreamDisplay();
			}
			
			// Time.deltaTime here is the fixed step, so the check runs about once per second of
			// game time.
			videoFrameCheckTimer += Time.deltaTime;
			if (videoFrameCheckTimer >= videoFrameCheckInterval)
			{
				videoFrameCheckTimer = 0f;
				CheckVideoFeed();
			}
		}
		
		/// <summary>
		/// A check happens about once a second, so 30 missed updates in a row means roughly 30
		/// seconds without a new frame before the camera restarts.
		/// </summary>
		private void CheckVideoFeed()
		{
			if (VideoStream != null && VideoStream.isPlaying)
			{
				if (!VideoStream.didUpdateThisFrame)
				{
					framesNotUpdated++;
					if (framesNotUpdated >= maxFramesNotUpdated)
					{
						Log("Video feed appears to be frozen. Restarting camera...");
						ResetCamera();
						framesNotUpdated = 0;
					}
				}
				else
				{
					framesNotUpdated = 0;
				}
			}
		}

		private void UpdateVideoStreamDisplay()
		{
			// Width stays at 16 or less until the camera delivers real frames; fitting before that
			// would use a wrong aspect ratio.
			if (VideoStream.width <= 16)
			{
				Log("Waiting for VideoStream to initialize...");
				return;
			}

			// For example 1280x720 gives 1.777.
			aspectRatio = (float)VideoStream.width / VideoStream.height;

			// Counter-rotate the feed (three times the angle equals the negative angle modulo 360)
			int rotationAngle = VideoStream.videoRotationAngle;
			// For example 90 becomes 270, which is -90 modulo 360.
			rotationAngle *= 3;
			rotationZ = rotationAngle;

			CameraFeed.rectTransform.localScale = new Vector3(1f, 1f, 1f);
			CameraFeed.SetNativeSize();

			RectTransform rawRT = CameraFeed.gameObject.GetComponent<RectTransform>();
			RectTransform parentRT = CameraFeed.transform.parent.GetComponent<RectTransform>();
			float availableWidth = parentRT.rect.width;
			float availableHeight = parentRT.rect.height;

			// Swap the available space when the feed is turned sideways
			if (Mathf.Abs(rotationZ % 180f) > 45f && Mathf.Abs(rotationZ % 180f) < 135f)
			{
				float temp = availableWidth;
				availableWidth = availableHeight;
				availableHeight = temp;
			}

			// Fit the feed into the available space keeping its aspect ratio
			float feedWidth = availableWidth;
			float feedHeight = availableWidth / aspectRatio;
			if (feedHeight > availableHeight)
			{
				feedHeight = availableHeight;
				feedWidth = availableHeight * aspectRatio;
			}

			rawRT.sizeDelta = new Vector2(feedWidth, feedHeight);
			rawRT.localEulerAngles = new Vector3(0f, 0f, rotationZ);
			// Places the center at half the parent size, which matches the parent's center only
			// with the pivot and anchors the scene sets up.
			rawRT.anchoredPosition = new Vector2(parentRT.rect.width / 2f, parentRT.rect.height / 2f);

			// Clearing the flag hands control back to the change check in FixedUpdate.
			Please_UpdateVideoStreamDisplay = false;

			// Remember the current state to detect later changes
			Saved_VideoStream_RotationAngle = VideoStream.videoRotationAngle;
			Saved_VideoStream_Width = VideoStream.width;
			Saved_VideoStream_Height = VideoStream.height;

			Saved_Raw_RT_LocalScale = rawRT.localScale;
			Saved_Raw_RT_SizeDelta = rawRT.sizeDelta;
			Saved_Raw_RT_LocalEulerAngles = rawRT.localEulerAngles;
			Saved_Raw_RT_AnchoredPosition = rawRT.anchoredPosition;
			Saved_Raw_RT_offsetMinX = CameraFeed.rectTransform.offsetMin.x;
			Saved_Raw_RT_offsetMaxX = CameraFeed.rectTransform.offsetMax.x;
			Saved_Raw_RT_offsetMaxY = CameraFeed.rectTransform.offsetMax.y;
			Saved_Raw_RT_offsetMinY = CameraFeed.rectTransform.offsetMin.y;
			Saved_Raw_RT_Size = CameraFeed.rectTransform.rect.size;
			Saved_Raw_RT_Width = CameraFeed.rectTransform.rect.width;
			Saved_Raw_RT_Height = CameraFeed.rectTransform.rect.height;

			Saved_Parent_RT_LocalScale = parentRT.localScale;
			Saved_Parent_RT_SizeDelta = parentRT.sizeDelta;
			Saved_Parent_RT_LocalEulerAngles = parentRT.localEulerAngles;
			Saved_Parent_RT_AnchoredPosition = parentRT.anchoredPosition;
			Saved_Parent_RT_offsetMinX = parentRT.offsetMin.x;
			Saved_Parent_RT_offsetMaxX = parentRT.offsetMax.x;
			Saved_Parent_RT_offsetMaxY = parentRT.offsetMax.y;
			Saved_Parent_RT_offsetMinY = parentRT.offsetMin.y;
			Saved_Parent_RT_Size = parentRT.rect.size;
			Saved_Parent_RT_Width = parentRT.rect.width;
			Saved_Parent_RT_Height = parentRT.rect.height;
		}

		/// <summary>
		/// Seconds allowed both for cameras to appear and for the stream to report a real size.
		/// </summary>
		private const float Max_Camera_Init_Time = 15f;
		
		// IE: Initialize/Setup VideoStream CAMERA 
		IEnumerator SetUpVideoStream()
		{
			// Get current screen resolution
			int screenWidth = Screen.width;
			int screenHeight = Screen.height;
			int maxScreenDimension = Mathf.Max(screenWidth, screenHeight);

			// Select camera
			WebCamDevice cameraDevice = default(WebCamDevice);
			bool cameraDeviceFound = false;
			// A resolution is skipped only when both sides are below 640.
			int minResolution = 640; // Minimum required resolution (in width or height)
			
			// Check device memory (for Android devices)
			bool isLowMemoryDevice = SystemInfo.systemMemorySize <= 2048; // 2GB or less
			
			// Wait for cameras to be available, with a timeout
			float startTime = Time.time;
			while (WebCamTexture.devices.Length == 0) 
			{
				// Check for timeout
				if (Time.time - startTime > Max_Camera_Init_Time) 
				{
					LogError($"No cameras found after waiting for {Max_Camera_Init_Time} seconds");
					yield break;
				}
				yield return null; // Wait until cameras are available
			}

			WebCamDevice[] devices = WebCamTexture.devices;
			if (devices == null || devices.Length == 0)
			{
				LogError("No webcam/camera found");
				yield break;
			}
			else
			{
				// Try back camera first, works better for QR scanning in portrait mode
				for (int i = 0; i < devices.Length; i++)
				{
					if (!devices[i].isFrontFacing)
					{
						cameraDevice = devices[i];
						cameraDeviceFound = true;
						break;
					}
				}
				
				// If back camera not found, try front camera as fallback
				if (!cameraDeviceFound)
				{
					for (int i = 0; i < devices.Length; i++)
					{
						if (devices[i].isFrontFacing)
						{
							cameraDevice = devices[i];
							cameraDeviceFound = true;
							break;
						}
					}
				}
				
				if (!cameraDeviceFound)
				{
					LogError("No webcam/camera found");
					yield break;
				}
			}

			// Log the screen resolution
			Log("Current screen resolution: " + screenWidth + "x" + screenHeight);

			// Adjust max resolution for low memory devices
			if (isLowMemoryDevice)
			{
				// Use a lower resolution for low memory Android devices
				maxScreenDimension = Mathf.Min(maxScreenDimension, 720); // 720p maximum
			}

			// Get available resolutions
			Resolution[] resolutions = cameraDevice.availableResolutions;
			if (VideoStream != null)
				Destroy(VideoStream);
			if (resolutions != null && resolutions.Length > 0)
			{
				// Determine the best resolution based on the chosen mode
				float screenAspectRatio = (float)screenWidth / screenHeight;
				
				Resolution bestResolution = default(Resolution);
				float bestMatchScore = float.MaxValue;
				float bestResolutionDiff = float.MaxValue;
				
				bool exactMatchFound = false;

				switch (deviceCamera)
				{
					case DeviceCamera.BestMatchToScreenSizeRatio:
						// Find exact match if available
						foreach (var res in resolutions)
						{
							// An exact match accepts either orientation, so 1080x1920 matches a
							// 1920x1080 screen.
							if ((res.width == screenWidth && res.height == screenHeight) ||
								(res.width == screenHeight && res.height == screenWidth))
							{
								bestResolution = res;
								exactMatchFound = true;
								break;
							}
						}
						
						// If no exact match, find best match considering quality and performance
						if (!exactMatchFound)
						{
							foreach (var res in resolutions)
							{
								// Skip resolutions that are too low or too high
								if ((res.width < minResolution && res.height < minResolution) ||
									(res.width > maxScreenDimension || res.height > maxScreenDimension))
								{
									continue;
								}
								
								float resAspectRatio = (float)res.width / res.height;
								float resInverseAspectRatio = (float)res.height / res.width;
								
								// Compares against both orientations, for example screen 0.5625
								// versus 1.777 and 0.5625.
								float diffNormal = Mathf.Abs(screenAspectRatio - resAspectRatio);
								float diffInverse = Mathf.Abs(screenAspectRatio - resInverseAspectRatio);
								float aspectDiff = Mathf.Min(diffNormal, diffInverse);
								
								float resolutionPixels = res.width * res.height;
								float resDiff = Mathf.Abs(screenWidth * screenHeight - resolutionPixels);
								
								// Choose resolution with better aspect ratio match or similar ratio with better quality
								if (aspectDiff < bestMatchScore ||
									(Mathf.Approximately(aspectDiff, bestMatchScore) && resDiff < bestResolutionDiff))
								{
									bestMatchScore = aspectDiff;
									bestResolutionDiff = resDiff;
									bestResolution = res;
								}
							}
						}
						break;

					case DeviceCamera.BestQuality_WorstPerformances:
						// Find exact match if available
						foreach (var res in resolutions)
						{
							if ((res.width == screenWidth && res.height == screenHeight) ||
								(res.width == screenHeight && res.height == screenWidth))
							{
								bestResolution = res;
								exactMatchFound = true;
								break;
							}
						}
						
						// If no exact match, find highest resolution (worst performance, best quality)
						if (!exactMatchFound)
						{
							// Prioritize resolution above all else
							float highestResolution = 0;
							
							foreach (var res in resolutions)
							{
								// Skip resolutions that are too high for this device
								if ((res.width < minResolution && res.height < minResolution) ||
									(res.width > maxScreenDimension || res.height > maxScreenDimension))
								{
									continue;
								}
								
								float resolutionPixels = res.width * res.height;
								if (resolutionPixels > highestResolution)
								{
									highestResolution = resolutionPixels;
									bestResolution = res;
								}
							}
						}
						break;

					case DeviceCamera.Default_BestPerformances_LowResolution:
						// Find closest match to screen aspect ratio with lowest resolution
						foreach (var res in resolutions)
						{
							// Skip resolutions that are too low or too high
							if ((res.width < minResolution && res.height < minResolution) ||
								(res.width > maxScreenDimension || res.height > maxScreenDimension))
							{
								continue;
							}
							
							float resAspectRatio = (float)res.width / res.height;
							float resInverseAspectRatio = (float)res.height / res.width;
							
							float diffNormal = Mathf.Abs(screenAspectRatio - resAspectRatio);
							float diffInverse = Mathf.Abs(screenAspectRatio - resInverseAspectRatio);
							float aspectDiff = Mathf.Min(diffNormal, diffInverse);
							
							float resolutionPixels = res.width * res.height;
							
							// Choose resolution with better aspect ratio match, or similar ratio with lower resolution (better performance)
							if (aspectDiff < bestMatchScore ||
								(Mathf.Approximately(aspectDiff, bestMatchScore) && resolutionPixels < bestResolutionDiff))
							{
								bestMatchScore = aspectDiff;
								bestResolutionDiff = resolutionPixels;
								bestResolution = res;
							}
						}
						break;
				}
				
				// If we couldn't find a suitable resolution, use the first available
				if (bestResolution.width == 0 && bestResolution.height == 0)
				{
					LogError("No suitable resolution found. Using default settings.");
					bestResolution = resolutions[0];
				}
				
				Log($"Best resolution found: {bestResolution.width}x{bestResolution.height}");
				VideoStream = new WebCamTexture(cameraDevice.name, bestResolution.width, bestResolution.height);
			}
			else
			{
				// If no resolutions available, use default
				Log("Initializing video stream with default settings");
				VideoStream = new WebCamTexture(cameraDevice.name);
			}

			// Start the video stream
			VideoStream.Play();
			CameraFeed.texture = VideoStream;

			// Wait for the video stream to be initialized with a size (with timeout)
			startTime = Time.time;
			// Leaves the stream playing on timeout; UpdateVideoStreamDisplay keeps waiting on the
			// same width test.
			while (VideoStream.width <= 16)
			{
				// Check for timeout
				if (Time.time - startTime > Max_Camera_Init_Time)
				{
					LogError($"Camera initialization timed out ({Max_Camera_Init_Time} seconds). Please check your camera settings.");
					yield break;
				}
				yield return new WaitForSeconds(0.1f);
			}
			
			Log("Camera initialized successfully.");
		}

		public void Log(string msg)
		{
			Debug.Log(msg);
		}
		public void LogError(string msg)
		{
			Debug.LogError(msg);
		}
		
		public void SetMode_BestMatchToScreenSizeRatio()
		{
			Log("SetMode_BestMatchToScreenSizeRatio()");
			
			deviceCamera = DeviceCamera.BestMatchToScreenSizeRatio;
			ResetCamera();
		}

		public void SetMode_BestQuality_WorstPerformances()
		{
			Log("SetMode_BestQuality_WorstPerformances()");
			
			deviceCamera = DeviceCamera.BestQuality_WorstPerformances;
			ResetCamera();
		}

		public void SetMode_Default_BestPerformances_LowResolution()
		{
			Log("SetMode_Default_BestPerformances_LowResolution()");
			
			deviceCamera = DeviceCamera.Default_BestPerformances_LowResolution;
			ResetCamera();
		}
		
		/// <summary>
		/// Stops coroutines first so a running scan cannot touch the stream while it is replaced.
		/// </summary>
		private void ResetCamera()
		{
			Log("Resetting the camera and restarting the scan process");
			
			// Ensure we properly stop any ongoing coroutines
			StopAllCoroutines();
			
			// Stop and clean up the current video stream
			if (VideoStream != null)
			{
				VideoStream.Stop();
				Destroy(VideoStream);
				VideoStream = null;
			}
			
			// Reset state flags
			QRCode_Found = false;
			IE_Start_Running = false;
			Please_UpdateVideoStreamDisplay = true;
			
			// Restart the scan process
			StartCoroutine(IE_Start());
		}
	}
}
