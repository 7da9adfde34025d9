/*
 * Maps each gesture type to the number of fingers it needs and to a new detector set up with the
 * given settings.
 */
using UnityEngine;


public static class GestureTypeExtension {

    public static int GetRequiredFingerCount(this GestureType type){
        switch(type){
            // Only PINCH needs two fingers; every other type needs one.
            case GestureType.PINCH:
                return 2;
            default:
                return 1;
        }
    }

    public static ITouchDetector CreateDetector(this GestureType type, GestureSettings settings)
    {
		// A type not listed below leaves this null, and CreateDetectorSets then skips that
		// gesture; settings are applied only to a created detector.
		ITouchDetector detector = null;

        switch (type)
        {
			case GestureType.TOUCH:
                detector = new TouchDetector();
                break;
            case GestureType.TAP:
                detector = new TapDetector();
                break;
            case GestureType.DRAG:
                detector = new DragDetector();
                break;
            case GestureType.HOLD:
                detector = new HoldDetector();
                break;
            case GestureType.SWIPE:
                detector = new SwipeDetector();
                break;
            case GestureType.SHAKE:
                detector = new ShakeDetector();
                break;
            case GestureType.PINCH:
                detector = new PinchDetector();
                break;
        }

        if(detector != null){
            detector.SetSettings(settings);
        }

        return detector;
    }
}
