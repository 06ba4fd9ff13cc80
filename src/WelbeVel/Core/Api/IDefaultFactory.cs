namespace WelbeVel.Core.Api {
	/// <summary>
	/// A factory with a default service and a null service to fall back to.
	/// </summary>
	public interface IDefaultFactory<T> : IFactory<T> {

		string GetNullIdentifier();

		string GetDefaultIdentifier();

		T GetService(params object[] objects);

		T GetService(string description, params object[] objects);

		T[] GetServices(params object[] objects);
	}
}
