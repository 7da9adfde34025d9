/// <summary>
/// Mimics an Android Java object: every Call overload ignores its arguments and either does nothing
/// or returns null or the default value.
/// </summary>
public class FakeAndroidJavaObject
{
	public FakeAndroidJavaObject ()
	{
	}

	internal FakeAndroidJavaObject Call<T1>(string p1, string p2)
	{
		return null;
	}

	internal void Call(string p)
	{
	}

	internal void Call(string p, long milliseconds)
	{
	}

	internal void Call(string p, long[] pattern, int repeat)
	{
	}

	internal T Call<T>(string p)
	{
		return default(T);
	}
}
