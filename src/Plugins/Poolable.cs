/// <summary>
/// An object that a Pool tells when it is taken out and put back.
/// </summary>
public interface Poolable {
	void Activate();
	void Deactivate();
}
