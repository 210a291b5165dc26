/// <summary>
/// Something that reports slides to the listeners registered with it.
/// </summary>
public interface ISlideSender
{
	void AddListener(ISlideListener listener);
	void RemoveListener(ISlideListener listener);
}
