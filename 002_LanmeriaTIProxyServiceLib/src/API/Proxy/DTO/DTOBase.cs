/*
 * Base for DTOs that report property changes: a subclass setter calls InvokePropertyChanged, and
 * the compiler supplies the calling member's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO
{

	public abstract class DTOBase : INotifyPropertyChanged
	{
		protected virtual void InitBase() { }

		protected void InvokePropertyChanged([CallerMemberName()] string propertyname = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}

}
