/*
 * Declares six void delegate types for callbacks: four carry one value (a CallBackType, a TYPE, an
 * ErrorCode or an AccountEventType), and two take no arguments.
 */
using NorvaLix;
using GalreBex;
using static GoeRangeSpecification;

namespace CallBack
{
	public delegate void CallBack(CallBackType Type);

	public delegate void RangeCallBack(TYPE type);

	public delegate void NetWorkCallBack(ErrorCode eCode);

	public delegate void TutorialCallBack();

	public delegate void AccountCallBack(AccountEventType Type);

	public delegate void WebViewCallBack();
}
