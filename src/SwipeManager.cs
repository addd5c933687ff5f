/*
 * Turns a swipe or a tap into a unit direction, stores it in currentSwipe and calls
 * directionChanged. Update polls touch input each frame, but only while isActiveGame is set and
 * GameUtils.Utils.isPointerOverUIButton returns false. detectSwipeClick does the same for the left
 * mouse button.
 */
using UnityEngine;

public class SwipeManager : MonoBehaviour
{
	Vector2 firstPressPos;
	Vector2 secondPressPos;
	Vector2 currentSwipe;

	Camera mainCamera;
	Transform cameraTransform;

	public bool isActiveGame;
	public float minSwipeLength = 50f;
	public DirectionChanged directionChanged;

	public Vector2 CurrentSwipe
	{
		get
		{
			return currentSwipe;
		}
	}

	void Start()
	{
		mainCamera = Camera.main;
		cameraTransform = mainCamera.transform;
	}

	void Update()
	{
		if (!isActiveGame || GameUtils.Utils.isPointerOverUIButton())
			return;

		this.detectSwipeTouch ();
	}

	/// <summary>
	/// Replaces the direction without calling directionChanged.
	/// </summary>
	public void setCurrentSwipe(Vector2 currentSwipe) {
		this.currentSwipe = currentSwipe;
	}

	public void detectSwipeClick()
	{
		if (Input.GetMouseButtonDown (0))
		{
			firstPressPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
		}

		if (Input.GetMouseButtonUp(0))
		{
			secondPressPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);

			Vector2 swipeDirection = new Vector2 (
				secondPressPos.x - firstPressPos.x,
				secondPressPos.y - firstPressPos.y);

			// Same tap rule as in detectSwipeTouch.
			if (swipeDirection.magnitude < minSwipeLength) {
				swipeDirection = (Vector2)mainCamera.ScreenToWorldPoint (secondPressPos) - (Vector2)cameraTransform.position;
			}
			swipeDirection.Normalize ();

			currentSwipe = swipeDirection;

			if (directionChanged != null) {
				directionChanged ();
			}
		}
	}

	public void detectSwipeTouch()
	{
		if (Input.touches.Length > 0)
		{
			Touch t = Input.GetTouch (0);
			if (t.phase == TouchPhase.Began)
			{
				firstPressPos = new Vector2 (t.position.x, t.position.y);
			}
			if (t.phase == TouchPhase.Ended)
			{
				secondPressPos = new Vector2 (t.position.x, t.position.y);
				Vector2 swipeDirection = new Vector2 (
					                            secondPressPos.x - firstPressPos.x, 
					                            secondPressPos.y - firstPressPos.y);

				// A stroke shorter than minSwipeLength screen pixels counts as a tap and is aimed
				// from the camera position to the tapped world point. E.g. a stroke from (100,100)
				// to (130,140) is (30,40), length 50, not below the default 50, so it stays a
				// swipe and normalizes to (0.6, 0.8).
				if (swipeDirection.magnitude < minSwipeLength) {
					swipeDirection = (Vector2)mainCamera.ScreenToWorldPoint (secondPressPos) - (Vector2)cameraTransform.position;
				}

				swipeDirection.Normalize ();

				currentSwipe = swipeDirection;
				if (directionChanged!=null) {
					directionChanged ();
				}
			}
		}
	}
}
