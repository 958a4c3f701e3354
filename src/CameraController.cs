/*
 * Drives an orthographic camera with mouse-wheel zoom clamped to sizes 3 to 8, drag panning scaled
 * by a zoom-dependent sensitivity, and player following with a dead zone. Assigning Idle with any
 * value marks activity and restarts the BackToPlayer coroutine. After the delay, the camera glides
 * to the player only if no further activity happened and it is more than 1.6 units away. A single
 * static Instance is kept, and each Awake replaces any earlier one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    /// <summary>
    /// Negative, so a positive wheel value shrinks the orthographic size.
    /// </summary>
    public const float orthoZoomSpeed = -0.1f;
    public const float startingOrthoSize = 4;
    public const float camMvmtThreshold = .1f;
    public const float minZoom = 3;
    public const float maxZoom = 8;
    public const float camZoomSensitivityChange = 0.00002f;
    public Camera myCam;
    public const float idleSecondsDelay = 3f;
    public const float snapBackMinDelta = 1.6f;
    DateTimeOffset lastTimeActive;
    float mouseSensitivity;
    public bool Idle
    {
        get
        {
            // True once more than 3 seconds have passed since Idle was last assigned.
            return (DateTimeOffset.Now.Subtract(lastTimeActive) > TimeSpan.FromSeconds(idleSecondsDelay));
        }
        set
        {
            lastTimeActive = DateTimeOffset.Now;
            StopCoroutine("BackToPlayer");
            StartCoroutine("BackToPlayer");
        }
    }

    void Awake()
    {
        // Destroys the earlier controller component, so Instance only ever refers to the newest
        // one.
        if(Instance != this)
        {
            Destroy(Instance);
        }
        Instance = this;
        Idle = false;
    }

    void Start()
    {
        myCam.orthographicSize = startingOrthoSize;
    }

    void Update()
    {
        if (PlayerCharacterController.isMenuShowing) { return; }
        // Sensitivity stays zero until first computed, so it is filled in lazily here.
        if (mouseSensitivity == 0f) setMouseSensitivity();

        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            ScaleAdditively(Input.GetAxis("Mouse ScrollWheel") * orthoZoomSpeed);
            setMouseSensitivity();
        }
    }

    // for buttons
    public void ScaleAdditively(float scale)
    {
        Scale(myCam.orthographicSize + scale);
    }

    public void ScaleMultiplicatively(float scale)
    {
        Scale(myCam.orthographicSize / scale);
    }

    private void Scale(float newOrthoSize)
    {
        myCam.orthographicSize = Mathf.Clamp(newOrthoSize, minZoom, maxZoom);
        setMouseSensitivity();
    }

    private void setMouseSensitivity()
    {
        // Worked example: at size 4 this gives -sqrt(0.00008), about -0.0089, and at size 8 about
        // -0.0126. Panning therefore speeds up when zoomed out, and the minus sign reverses the
        // drag direction.
        mouseSensitivity = -Mathf.Sqrt(myCam.orthographicSize * camZoomSensitivityChange);
    }

    public void Translate(Vector3 delta)
    {
        // Vector2.one converts to a Vector3 with z 0, so the scaling also zeroes the depth
        // component of the drag.
        delta.Scale(Vector2.one * mouseSensitivity);
        myCam.transform.Translate(delta);
    }

    public IEnumerator BackToPlayer()
    {

        // Waits 3.1 s, just past the idle threshold, so the Idle check below can succeed when
        // nothing happened in between.
        yield return new WaitForSeconds(idleSecondsDelay + .1f);
        if (!Idle) { yield break; }
        var player = PlayerCharacterController.Instance.playerCharacterObject.transform.position;
        // Fixes the target depth at -1, so the glide ends at z -1 and not at the player's depth.
        player.z = -1;
        var delta = player - myCam.transform.position;
        if (delta.magnitude <= snapBackMinDelta) { yield break; }
        var totalAnimationTime = 0.8f;
        var timePerFrame = .01f;
        // 0.8 / 0.01 gives 80 steps, each moving one eightieth of the gap.
        var numFrames = totalAnimationTime / timePerFrame;
        var deltaPerFrame = delta / numFrames;
        for (float i = 0; i < totalAnimationTime; i += timePerFrame)
        {
            // Any activity during the glide cancels it partway.
            if (!Idle) { yield break; }
            myCam.transform.Translate(deltaPerFrame);
            yield return new WaitForSeconds(timePerFrame);
        }
    }

    public void SetPosition(Vector3 player)
    {
        myCam.transform.position = player;
    }

    public void SoftSetPosition(Vector3 player)
    {
        var camPos = new Vector2(myCam.transform.position.x, myCam.transform.position.y);
        var delta = new Vector2(camPos.x - player.x, camPos.y - player.y);

        // Measures the offset in units of the orthographic size, so the dead zone widens as you
        // zoom out.
        var normalizedDist = delta / myCam.orthographicSize;
        var nextPos = camPos;
        if (Mathf.Abs(normalizedDist.x) > camMvmtThreshold)
        {
            // Example at size 4 with the player 0.6 units off in x: the normalized offset is 0.15
            // and tilSnapBack is 0.5, so the camera moves 0.3 toward the player. Past a normalized
            // offset of 0.2 (0.8 units here), it snaps straight onto the player.
            var tilSnapBack = (Mathf.Abs(normalizedDist.x) - camMvmtThreshold) / camMvmtThreshold;
            if (tilSnapBack > 1) { SetPosition(player); return; }
            var moveDist = delta.x * tilSnapBack;
            nextPos.x -= moveDist;
        }
        if (Mathf.Abs(normalizedDist.y) > camMvmtThreshold)
        {
            var tilSnapBack = (Mathf.Abs(normalizedDist.y) - camMvmtThreshold) / camMvmtThreshold;
            if (tilSnapBack > 1) { SetPosition(player); return; }
            var moveDist = delta.y * tilSnapBack;
            nextPos.y -= moveDist;
        }

        // Takes its depth from the player argument, not from the camera's current z.
        myCam.transform.position = new Vector3(nextPos.x, nextPos.y, player.z);
    }
}
