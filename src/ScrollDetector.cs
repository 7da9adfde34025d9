/*
 * Detects mouse wheel movement through the Mouse ScrollWheel axis of the legacy Input manager.
 */
using UnityEngine;


public class ScrollDetector : AInputDetector {
    public ScrollDetector() : base(InputType.SCROLL) { }

	protected override InputState doDetect()
	{
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        // Any nonzero frame makes a fresh result holding the axis value and reports END at once;
        // zero reports INACTIVE.
        if(scroll != 0f){
            CreateInputResult();
            result.floatValue = scroll;
            return InputState.END;
        }

		return InputState.INACTIVE;
	}

	protected override void doReset()
	{
		
	}
}
