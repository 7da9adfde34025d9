/*
 * Result of one input event: its type, a float and a vector value, and timing that starts when it
 * is created in the ACTIVE state.
 */
using UnityEngine;


public class InputResult : InteractionResult{
    public InputType type;

	public float floatValue;
	public Vector3 vectorValue;

    private float startTime;
    private float endTime;

    public InputResult(InputType type) : base(State.ACTIVE){
        this.type = type;
        startTime = Time.time;
    }

    public float GetDuration()
    {
        // Until SetFinished stamps endTime, duration grows with Time.time; created at 2.0 and
        // finished at 2.5 gives 0.5 from then on.
        if (IsFinished())
        {
            return endTime - startTime;
        }
        else
        {
            return Time.time - startTime;
        }
    }

    public void SetFinished()
    {
        state = State.FINISHED;
        endTime = Time.time;
    }

    protected void SetCanceled()
    {
        
    }

    protected void SetActive() { }
    protected bool IsDetecting() { return false; }
    protected bool IsCanceled() { return false; }
}
