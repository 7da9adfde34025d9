/*
 * Runs a polled gesture state machine: Update stores the state returned by the subclass's
 * doDetect, and the Is* queries read it until the next Update. Reset clears result and state
 * before doReset runs.
 */
using UnityEngine;

public abstract class AInputDetector
{

    public InputType type;      //the type of this input detector
    public InputResult result;  //the result of the detector

    protected InputState state; //the current state of the detector
    protected enum InputState { INACTIVE, START, UPDATE, END }  //the possible states for a detector

    /// <summary>
    /// Its return value replaces state on every Update, so returning INACTIVE makes IsDetected
    /// false.
    /// </summary>
    protected abstract InputState doDetect();
    protected abstract void doReset();

    protected AInputDetector(InputType type)
    {
        this.type = type;
    }

    protected void CreateInputResult()
    {
        result = new InputResult(type);
    }

    public bool HasResult()
    {
        // True only after a subclass calls CreateInputResult and before the next Reset.
        return (result != null);
    }

    public void Reset()
    {
        result = null;
        state = InputState.INACTIVE;
        doReset();
    }

    public void Update()
    {
        state = doDetect();
    }

    public bool IsStart()
    {
        return (state == InputState.START);
    }

    public bool IsUpdate()
    {
        return (state == InputState.UPDATE);
    }

    public bool IsEnd()
    {
        return (state == InputState.END);
    }

    public bool IsDetected()
    {
        return (state != InputState.INACTIVE);
    }

}
