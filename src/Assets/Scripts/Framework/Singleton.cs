/**
 * 单例基类，首次使用时创建
 * */
public class Singleton<T> where T : class, new()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			// Built on the first read of Instance; later reads return that object.
			if (_instance == null)
				_instance = new T();
			return _instance;
		}
	}
}
