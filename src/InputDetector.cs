/*
 * Polls non-touch input each frame and hands it to the hotspots under the mouse. Update first
 * refreshes the hotspots under Input.mousePosition, then advances each AInputDetector, here only a
 * ScrollDetector. When one detects something, HandleDetectorResults passes its result to the
 * matching InputHotspotEvents. A shared instance is kept as in GestureDetector, through Awake, Get
 * and OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;

public class InputDetector : MonoBehaviour {

    private int layerMask;

    private static InputDetector instance;

    public InteractionHotspot screenHotspot;

    private List<InteractionHotspot> hoverHotspots;

    private List<AInputDetector> detectors;

    private void CreateDetectors(){
        detectors = new List<AInputDetector>();
		detectors.Add(new ScrollDetector());
    }

    private void Awake()
    {
        instance = this;
        CustomAwake();
    }

    public static InputDetector Get()
    {
        if (instance == null)
        {
            instance = GameObject.FindObjectOfType<InputDetector>();
        }
        if (instance == null)
        {
            instance = new GameObject() { name = "InputDetector" }.AddComponent<InputDetector>();
        }
        return instance;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void CustomAwake()
    {
        layerMask = LayerMask.NameToLayer("Interaction");
        CreateDetectors();
    }

    private List<InteractionHotspot> FindHotspots(Vector2 position)
    {
        var hotspots = new List<InteractionHotspot>();
        // Unlike the gesture path, this checks the default pointer and keeps one hit per raycast:
        // one world hotspot plus screenHotspot outside UI, or one UI hotspot.
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            hotspots.AddNonNull(oPhysics.ScreenRaycast2D<InteractionHotspot>(position, oPhysics.Condition.LOWEST_Z, layerMask));
            hotspots.AddNonNull(screenHotspot);
        }else{
            hotspots.AddNonNull(oPhysics.GraphicsRaycast<InteractionHotspot>(position, layerMask));
        }
        return hotspots;
    }

    private void Update(){
		// Refreshed before the detectors run, so results reach this frame's hotspots.
		hoverHotspots = FindHotspots(Input.mousePosition);

        if(detectors == null){
            Debug.LogError("InputDetectors.detectors == null!");
            return;
        }
        foreach(AInputDetector detector in detectors){
            detector.Update();

            if(detector.IsDetected()){
                HandleDetectorResults(detector);
            }
        }
    }

    private bool HandleDetectorResults(AInputDetector detector){
        bool responseFound = false;
        // Hotspots are tried in order; the first with any event of the detector's type takes the
        // result, every matching event on it is called, and later hotspots see nothing.
        foreach(InteractionHotspot hotspot in hoverHotspots){
            foreach(InputHotspotEvent hotspotEvent in hotspot.input){

                if(hotspotEvent.type == detector.type){
                    // The detector's stage picks the callback: start, update, or end for anything
                    // else.
                    if (detector.IsStart())
                    {
                        hotspotEvent.OnStart(detector.result);
                    }
                    else if (detector.IsUpdate())
                    {
                        hotspotEvent.OnUpdate(detector.result);
                    }
					else
					{
						hotspotEvent.OnEnd(detector.result);
					}

					// Runs after each matching event, so a second match on the same hotspot reads
					// the stage and result after the reset; with no match the detector is not
					// reset here.
					detector.Reset();

                    responseFound = true;
                }
            }

            if(responseFound){
                return responseFound;
            }
        }

        return responseFound;
    }
}
