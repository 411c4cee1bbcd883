/*
 * Declares a contract for storing a login and password under a descriptor code and reading them
 * back by that code.
 */
namespace Campus.BaseEngine.Utils
{
	/// <summary>
	/// Менеджер паролей
	/// </summary>
	public interface IPasswordManager
	{
		void SetDescriptor(string DescriptorCode, string Login, string Password);
		TPasswordDescriptor GetDescriptor(string DescriptorCode);
	}
}
