/*
 * Routes finger presses to the interaction hotspots under them and runs one detector per gesture
 * type those hotspots accept. A press finds the hotspots, records the finger in the hotspot and
 * finger maps, builds a detector set for each gesture with enough fingers on its hotspot, and
 * starts the detectors. On each finger update every set is fed, then CheckResults picks for each
 * finger the set with most fingers that has results, and later reports it finished or canceled.
 * The maps must stay in step: a set lives in allDetectorSets and in the list of every finger it
 * uses, and RemoveFinger and RemoveDetectorSet clear both sides.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;

public class GestureDetector : MonoBehaviour, IFingerChangeListener {

    /// <summary>
    /// One detector for one gesture type on one hotspot, with its result and the fingers it
    /// watches; a two-finger set appears in both fingers' lists.
    /// </summary>
    public class TouchDetectorSet{
        public ITouchDetector detector;
        public InteractionHotspot hotspot;
        public GestureResult result;
        public List<FingerMetrics> fingers;
    }

    private int layerMask;

    private static GestureDetector instance;

    [Header("Settings")]
    public GestureSettings settings;

    public InteractionHotspot screenHotspot;

    [Header("State")]
    public int fingersPressed;

    public List<FingerMetrics> fingersActive = new List<FingerMetrics>();
    /// <summary>
    /// Fingers per hotspot in press order, which GetFingers relies on; a hotspot's entry is dropped
    /// when its last finger is removed.
    /// </summary>
    public Dictionary<InteractionHotspot, List<FingerMetrics>> hotspotToFingers = new Dictionary<InteractionHotspot, List<FingerMetrics>>();
    public Dictionary<FingerMetrics, List<InteractionHotspot>> fingerToHotspots = new Dictionary<FingerMetrics, List<InteractionHotspot>>();

    public Dictionary<FingerMetrics, List<TouchDetectorSet>> fingerToDetectorSets = new Dictionary<FingerMetrics, List<TouchDetectorSet>>();
    /// <summary>
    /// Set currently reporting for each finger, or null while none has results or after the active
    /// one was canceled; each tracked finger keeps a key here from its press until RemoveFinger.
    /// </summary>
    public Dictionary<FingerMetrics, TouchDetectorSet> fingerToActiveSet = new Dictionary<FingerMetrics, TouchDetectorSet>();
    /// <summary>
    /// Every live set, whatever finger it belongs to; OnFingersUpdated feeds all of them.
    /// </summary>
    public List<TouchDetectorSet> allDetectorSets = new List<TouchDetectorSet>();

    /// <summary>
    /// Largest required finger count seen on any gesture so far; CheckResults searches set sizes
    /// from here down, and it only grows.
    /// </summary>
    private int maxFingers;

    [Buttons("Debug", "Debug")]
    public Nothing debug;

    private void Awake()
    {
        instance = this;
        CustomAwake();
    }

    /// <summary>
    /// Returns the stored instance, else any GestureDetector in the scene, else one on a new
    /// GameObject, so callers always get a component.
    /// </summary>
    public static GestureDetector Get()
    {
        if(instance == null){
            instance = GameObject.FindObjectOfType<GestureDetector>();
        }
        if (instance == null)
        {
            instance = new GameObject() { name = "GestureDetector" }.AddComponent<GestureDetector>();
        }
        return instance;
    }

    private void OnDestroy()
    {
        // Cleared so Get searches or creates again instead of returning a destroyed component.
        instance = null;
    }

    private void CustomAwake()
    {
        // NameToLayer returns the index of the layer named Interaction, or -1 if there is none;
        // FindHotspots passes this value to every raycast.
        layerMask = LayerMask.NameToLayer("Interaction");
    }

    private void Start()
    {
        FingerManager.AddFingerChangeListener(this);
        FingerManager.SetMetricsRequired();
    }

    /*
     * Debug
     */

    public void Debug()
    {
        UnityEngine.Debug.Log("Gesture Detector Debug START!");
        if(fingersActive.Count != 0){
            UnityEngine.Debug.Log(fingersActive.Join(", ", a => "" + a.fingerID + " for " + a.GetDuration() + "s"));
        }
        foreach(var pair in hotspotToFingers){
            UnityEngine.Debug.Log(pair.Key.name + " ~ " + pair.Value.Join(", ", a => "" + a.fingerID));
        }
        foreach(var pair in fingerToHotspots){
            UnityEngine.Debug.Log(pair.Key.fingerID + " @ " + pair.Value.Join(", ", a => a.name));
        }
        foreach(var pair in fingerToDetectorSets){
            UnityEngine.Debug.Log(pair.Key.fingerID + " has " + pair.Value.Join(", ", a => (a.detector.GetType().Name)));
            // Separates a finger whose active set is null from one with no entry in
            // fingerToActiveSet at all.
            if(fingerToActiveSet.ContainsKey(pair.Key) && fingerToActiveSet[pair.Key] != null){
                UnityEngine.Debug.Log(pair.Key.fingerID + " current " + fingerToActiveSet[pair.Key].detector.GetType().Name);
            }else if(fingerToActiveSet.ContainsKey(pair.Key)){
                UnityEngine.Debug.Log(pair.Key.fingerID + " currently NULL");
            }else{
                UnityEngine.Debug.Log(pair.Key.fingerID + " current detector not set");
            }
        }
        if(allDetectorSets.Count != 0){
            UnityEngine.Debug.Log(allDetectorSets.Join(", ", a => (a.detector.GetType().Name)));
        }
        UnityEngine.Debug.Log("Gesture Detector Debug DONE! No output? Then gesture detector is empty");
    }

    /*
     * Public static functions
     */

    private static bool blocked = false;

    /// <summary>
    /// While blocked, only new presses are ignored; fingers already tracked still get updates and
    /// their release.
    /// </summary>
    public static void BlockInput(){
        blocked = true;
    }

    public static void UnblockInput(){
        blocked = false;
    }

    /*
     * Assignment
     */

    public void OnFingerPressed(FingerMetrics finger, Vector2 position)
    {
        // A finger ignored here is never tracked, so its release later returns early too.
        if(blocked){
            return;
        }
        var hotspots = FindHotspots(finger, position);

        if(hotspots.Count > 0){
            UnityEngine.Debug.Log("Pressed on " + hotspots.Join(", ", a => a.gameObject.name) + " @ " + position + ". Finger ID " + finger.fingerID);
        }else{
            UnityEngine.Debug.Log("Pressed on NO HOTSPOT at all... @ " + position + ". Finger ID " + finger.fingerID);
            // A press on no hotspot is logged and dropped without entering any map.
            return;
        }

        fingersActive.Add(finger);

        // Dictionary.Add throws if the finger is already a key, so a FingerMetrics must be removed
        // before it is pressed again; null means no active set yet.
        fingerToActiveSet.Add(finger, null);
        // Must come before CreateDetectorSets, which reads hotspotToFingers[hotspot] and needs
        // this finger counted there.
        AssignFingerToHotspots(hotspots, finger);

        List<TouchDetectorSet> sets = CreateDetectorSets(hotspots, finger);
        allDetectorSets.AddRange(sets);

        // An earlier finger on the same hotspot also gains any new two-finger set here.
        AssignDetectorSetsToFingers(sets);

        foreach(TouchDetectorSet set in sets){
            set.detector.OnTouchStart();
        }

        // If no set was created for this finger, it has no fingerToDetectorSets entry and
        // CheckResults removes it again at once.
        CheckResults(finger);

        fingersPressed++;
    }

    public void OnFingerMoved(FingerMetrics finger, Vector2 position)
    {
        
    }

    public void OnFingersUpdated()
    {
        foreach(TouchDetectorSet set in allDetectorSets){
            set.detector.OnTouchChange();
        }
        // Iterates a copy because CheckResults can remove fingers, two at once when a two-finger
        // set finishes; a finger already removed that way only passes through the cleanup branch
        // of CheckResults.
        foreach(FingerMetrics f in fingersActive.ToArray()){
            CheckResults(f);
        }
    }

    public void OnFingerReleased(FingerMetrics finger, Vector2 position)
    {
        // Fingers never tracked, or already removed by a finished gesture, are ignored.
        if(!fingerToDetectorSets.ContainsKey(finger)){
            return;
        }

        // Ends every set the finger belongs to, including a two-finger set whose other finger is
        // still down.
        foreach(TouchDetectorSet set in fingerToDetectorSets[finger]){
            set.detector.OnTouchEnd();
        }
        CheckResults(finger);
        // The finger is removed after the last check whether or not a gesture finished.
        RemoveFinger(finger);
    }

    private void RemoveFinger(FingerMetrics finger){
        if(fingerToDetectorSets.ContainsKey(finger)){
            // Takes sets from the end because RemoveDetectorSet removes each from this same list;
            // the loop ends since every set in a finger's list has that finger among its fingers.
            while(fingerToDetectorSets[finger].Count > 0){
                RemoveDetectorSet(fingerToDetectorSets[finger].last());
            }
        }

        if(fingerToHotspots.ContainsKey(finger)){
            foreach(InteractionHotspot hotspot in fingerToHotspots[finger]){
                if(hotspotToFingers.ContainsKey(hotspot)){
                    hotspotToFingers[hotspot].Remove(finger);
                    if(hotspotToFingers[hotspot].Count == 0){
                        hotspotToFingers.Remove(hotspot);
                    }
                }
            }
        }

        fingerToDetectorSets.Remove(finger);
        fingerToActiveSet.Remove(finger);
        fingersActive.Remove(finger);
        fingerToHotspots.Remove(finger);
    }

    private void RemoveDetectorSet(TouchDetectorSet set){
        if(set == null){
            return;
        }

        // Detaches the set from every finger it uses, not only the one being removed, and empties
        // their active slot where it held this set so CheckResults can choose again.
        foreach(FingerMetrics finger in set.fingers){
            if(fingerToDetectorSets.ContainsKey(finger)){
                fingerToDetectorSets[finger].Remove(set);
            }
            if(fingerToActiveSet.ContainsKey(finger) && fingerToActiveSet[finger] == set){
                fingerToActiveSet[finger] = null;
            }
        }

        allDetectorSets.Remove(set);
    }

    private void CheckResults(FingerMetrics finger){
        // A finger missing from either map is no longer tracked; RemoveFinger clears any traces
        // left and does nothing harmful for a finger already gone.
        if(!fingerToActiveSet.ContainsKey(finger) || !fingerToDetectorSets.ContainsKey(finger)){
            RemoveFinger(finger);
            return;
        }

        if(fingerToActiveSet[finger] == null){ //If we don't have an active detector set yet, find the first, biggest set with results and set it at active
            // Example: a finger with a TOUCH set (1 finger) and a PINCH set (2 fingers), both with
            // results; i starts at maxFingers 2, so PINCH wins. Among equal sizes the earliest in
            // the list wins, and with no results the slot stays null.
            for(int i = maxFingers; i >= 1; i--){
                for(int j = 0; j < fingerToDetectorSets[finger].Count; j++){
                    TouchDetectorSet set = fingerToDetectorSets[finger][j];
                    if(set.fingers.Count == i && set.result.HasResults()){
                        AssignDetectorSet(set);
                        return;
                    }
                }
            }
        }else{ //Else check to see if it's finished or cancelled
            TouchDetectorSet set = fingerToActiveSet[finger];
            // Finishing ends the touch for every finger the set used, dropping their other sets as
            // well.
            if (set.result.IsFinished()) {
                set.hotspot.SendGestureFinished(set.result);
                foreach (FingerMetrics f in set.fingers) {
                    RemoveFinger(f);
                }
            } else if (set.result.IsCanceled()) {
                set.hotspot.SendGestureCanceled(set.result);
                RemoveDetectorSet(set);
            }
        }
    }

    private void AssignDetectorSet(TouchDetectorSet set){
        List<TouchDetectorSet> toRevoke = new List<TouchDetectorSet>();
        // A different set active on any of these fingers is collected once, even when it spans
        // several of them.
        foreach(FingerMetrics finger in set.fingers){
            TouchDetectorSet currentSet = fingerToActiveSet[finger];
            if(currentSet != null && currentSet != set){
                toRevoke.AddUnique(currentSet);
            }
            fingerToActiveSet[finger] = set;
        }

        // Revocations go out before the new result; revoked sets stay in the maps and keep getting
        // updates.
        foreach(TouchDetectorSet revokedSet in toRevoke){
            revokedSet.hotspot.SendGestureRevoked(revokedSet.result);
        }

        set.hotspot.SendGestureResult(set.result);

    }

    private void AssignDetectorSetsToFingers(List<TouchDetectorSet> sets){
        var createSetList = new DictionaryExtension.OnNew<List<TouchDetectorSet>>((() => { return new List<TouchDetectorSet>(); }));

        foreach(TouchDetectorSet set in sets){
            foreach(FingerMetrics finger in set.fingers){
                fingerToDetectorSets.GetOrSet(finger, createSetList).Add(set);
            }
        }
    }

    private void AssignFingerToHotspots(List<InteractionHotspot> hotspots, FingerMetrics finger){
        var createFingerList = new DictionaryExtension.OnNew<List<FingerMetrics>>((() => { return new List<FingerMetrics>(); }));

        fingerToHotspots.SetGuaranteed(finger, hotspots);

        foreach(InteractionHotspot hotspot in hotspots){
            // Appending keeps each hotspot's fingers in press order.
            hotspotToFingers.GetOrSet(hotspot, createFingerList).Add(finger);
        }
    }


    private List<InteractionHotspot> FindHotspots(FingerMetrics finger, Vector2 position)
    {
        var hotspots = new List<InteractionHotspot>();
        // Over UI for this finger only graphic raycast hits count; otherwise physics hits come
        // first and screenHotspot, when set, last, so in CreateDetectorSets it only gets gesture
        // types no earlier hotspot took.
        if (!EventSystem.current.IsPointerOverGameObject(finger.fingerID)){
            hotspots.AddRange(oPhysics.ScreenRaycast2DAll<InteractionHotspot>(position, oPhysics.Condition.LOWEST_Z, layerMask));
            hotspots.AddNonNull(screenHotspot);
        }else{
            hotspots.AddRange(oPhysics.GraphicsRaycastAll<InteractionHotspot>(position, layerMask));
        }
        return hotspots;
    }

    private List<TouchDetectorSet> CreateDetectorSets(List<InteractionHotspot> hotspots, FingerMetrics finger)
    {
        var sets = new List<TouchDetectorSet>();

        var typesCreated = new List<GestureType>(); //Only allow unique type detections.

        foreach (InteractionHotspot hotspot in hotspots)
        {

            foreach (GestureHotspotEvent hotspotEvent in hotspot.gestures)
            {
                GestureType type = hotspotEvent.type;
                int requiredFingerCount = type.GetRequiredFingerCount();
                // Raised before the finger check, so maxFingers includes gestures whose set is
                // skipped.
                maxFingers = (maxFingers).max(requiredFingerCount);
                // PINCH needs 2, so the first finger on a hotspot skips it and the second creates
                // the set; a skipped type is not recorded, so a later hotspot may still create it.
                if(requiredFingerCount > hotspotToFingers[hotspot].Count){
                    continue;
                }
                if (!typesCreated.Contains(type))
                {
                    // Recorded before the null check, so a type with no detector is not tried on
                    // later hotspots either; each type gets at most one set per press, from the
                    // first hotspot in order.
                    typesCreated.Add(type);

                    TouchDetectorSet set = new TouchDetectorSet();

                    //Step 1. Create the detector
                    set.detector = type.CreateDetector(settings);
                    if (set.detector == null)
                    {
                        continue;
                    }

                    List<FingerMetrics> usedFingers = GetFingers(hotspot, requiredFingerCount);

                    sets.Add(set);
                    set.fingers = usedFingers;
                    set.hotspot = hotspot;

                    //Step 2. Create a result

                    set.result = set.detector.Setup(usedFingers);
                }
            }
        }

        return sets;
    }

    private List<FingerMetrics> GetFingers(InteractionHotspot hotspot, int count){
        // Takes the newest count fingers: with [A, B, C] and count 2, GetRange(1, 2) gives [B, C].
        // GetRange returns a new list, so the set's fingers don't follow later changes to the
        // hotspot's list.
        return hotspotToFingers[hotspot].GetRange(hotspotToFingers[hotspot].Count - count, count);
    }
}
