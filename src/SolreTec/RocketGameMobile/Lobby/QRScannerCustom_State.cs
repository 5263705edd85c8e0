/*
 * Holds the scanner's change-detection state: the last applied size, position and rotation of the
 * feed RawImage, its parent and the camera stream. UpdateVideoStreamDisplay fills these after it
 * lays out the feed, and FixedUpdate compares them with the live values to set
 * Please_UpdateVideoStreamDisplay again. The file also keeps the frozen-feed counters and the
 * frame rate to restore.
 */
using UnityEngine;

namespace SolreTec.RocketGameMobile.Lobby
{
    public partial class QrScannerCustom
    {
        private Vector3 Saved_Raw_RT_LocalScale = Vector3.zero;
        private Vector2 Saved_Raw_RT_SizeDelta = Vector3.zero;
        private Vector3 Saved_Raw_RT_LocalEulerAngles = Vector3.zero;
        private Vector2 Saved_Raw_RT_AnchoredPosition = Vector3.zero;
		
        private Vector2 Saved_Raw_RT_Size = Vector3.zero;
        private Vector3 Saved_Parent_RT_LocalScale = Vector3.zero;
        private Vector2 Saved_Parent_RT_SizeDelta = Vector3.zero;
        private Vector3 Saved_Parent_RT_LocalEulerAngles = Vector3.zero;
        private Vector2 Saved_Parent_RT_AnchoredPosition = Vector3.zero;
		
        private Vector2 Saved_Parent_RT_Size = Vector3.zero;

        /// <summary>
        /// Starts true so the first FixedUpdate with a playing, permitted stream lays out the feed.
        /// It is cleared only at the end of UpdateVideoStreamDisplay.
        /// </summary>
        private bool Please_UpdateVideoStreamDisplay = true;
        /// <summary>
        /// Stays -1 until OnEnable stores Application.targetFrameRate before forcing 60; OnDisable
        /// writes the stored value back.
        /// </summary>
        private int Saved_targetFrameRate = -1;
        
        private float Saved_Raw_RT_offsetMinX;
        private float Saved_Raw_RT_offsetMaxX;
        private float Saved_Raw_RT_offsetMaxY;
        private float Saved_Raw_RT_offsetMinY;
        private float Saved_Raw_RT_Width;
        private float Saved_Raw_RT_Height;
        
        private float Saved_Parent_RT_offsetMinX;
        private float Saved_Parent_RT_offsetMaxX;
        private float Saved_Parent_RT_offsetMaxY;
        private float Saved_Parent_RT_offsetMinY;
        private float Saved_Parent_RT_Width;
        private float Saved_Parent_RT_Height;
        
        /// <summary>
        /// Stored as floats but compared against the stream's int rotation angle, width and height.
        /// </summary>
        private float Saved_VideoStream_RotationAngle;
        private float Saved_VideoStream_Width;
        private float Saved_VideoStream_Height;
        
        // Add a counter for frame checking
        private float videoFrameCheckTimer = 0f;
        /// <summary>
        /// FixedUpdate adds Time.deltaTime and runs CheckVideoFeed once this much time has built
        /// up. So 30 checks in a row without didUpdateThisFrame (about 30 seconds) call
        /// ResetCamera.
        /// </summary>
        private const float videoFrameCheckInterval = 1f; // Check every second
        private int framesNotUpdated = 0;
        private int maxFramesNotUpdated = 30;
        
        /// <summary>
        /// Set in OnEnable and cleared in OnDisable; while false, the pause and focus handlers
        /// leave the stream alone.
        /// </summary>
        private bool isSearchingForQrCodes_Active = false;
    }
}
