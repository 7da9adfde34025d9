/// <summary>
/// Mimics an Android Java class; GetStatic ignores its arguments and returns null.
/// </summary>
public class FakeAndroidJavaClass
{
	public FakeAndroidJavaClass (string p)
	{
	}

	internal FakeAndroidJavaObject GetStatic<T1>(string p)
	{
		return null;
	}
}
