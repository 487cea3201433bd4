/*
 * Scrolls dragObject vertically by mouse drag in each LateUpdate while no overlay is set, clamping
 * between its starting height and a limit derived from tailleY and the screen height.
 */
using UnityEngine;

public class ScrollZone : InteractionZone {

    public GameObject dragObject;
    Vector2 scrollPosition = new Vector2(0, 0);
    public float tailleY;
    private bool mouseDown = false;

    private float oldPosY;
    public float dragTime = 0;
    private float startPosY;

    // Use this for initialization
	void Start () {
        scrollPosition.y = dragObject.transform.localPosition.y;
        startPosY = scrollPosition.y;
    }
	
	// Update is called once per frame
	void LateUpdate () {
        if( ! hasOverlay ) {
            // A drag is tracked only with the pointer above 42, left of 321 and below the screen
            // height minus 94 pixels; leaving that area ends the drag.
            if (Input.mousePosition.y > 42 && Input.mousePosition.x < 321 && Input.mousePosition.y < Screen.height - 94)
            {
                if (Input.GetMouseButton(0) && mouseDown)
                {
                    scrollPosition.y += (Input.mousePosition.y - oldPosY);
                    oldPosY = Input.mousePosition.y;
                    dragTime += Time.deltaTime;
                }
                else if (Input.GetMouseButton(0) && !mouseDown)
                {
                    // The first pressed frame only records the pointer, so the content does not
                    // jump.
                    oldPosY = Input.mousePosition.y;
                    mouseDown = true;
                    dragTime = Time.deltaTime;
                }
                else
                {
                   mouseDown = false;
                }
            }
            else
            {
                mouseDown = false;
            }

            // Example: a tailleY of 1000 on a 600 pixel screen caps the scroll at 264.
            if(tailleY - Screen.height - 136 < scrollPosition.y)
            {
                scrollPosition.y = tailleY - Screen.height - 136;
            }

            // Applied after the upper cap, so the start height wins if the cap falls below it.
            if(startPosY > scrollPosition.y)
            {
                scrollPosition.y = startPosY;
            }

        dragObject.transform.localPosition = new Vector3(dragObject.transform.localPosition.x, scrollPosition.y, dragObject.transform.localPosition.z);

        }
    }
}
