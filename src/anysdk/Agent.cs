
/*
 * Gender, account operation and account type codes in the anysdk namespace, each numbered from
 * zero.
 */
namespace anysdk
{
	public enum AccountGender
	{
		MALE = 0,
		FEMALE = 1,
		UNKNOWN = 2,
	}

	public enum AccountOperate
	{
		LOGIN = 0,
		LOGOUT = 1,
		REGISTER = 2,
	}

	public enum AccountType
	{
		ANONYMOUS = 0,
		REGISTED = 1,
		SINA_WEIBO = 2,
		TENCENT_WEIBO = 3,
		QQ = 4,
		ND91 = 5,
	}
}
