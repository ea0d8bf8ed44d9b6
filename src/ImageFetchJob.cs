/// <summary>
/// Carries an image URL, an id and an attached item.
/// </summary>
public struct ImageFetchJob<T>
{
	public string url;

	public string id;

	public T item;

	public ImageFetchJob(string url, string id, T item)
	{
		this.url = url;
		this.id = id;
		this.item = item;
	}
}
