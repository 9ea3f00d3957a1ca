/*
 * Integer codes for gender, account type, report mode and task type, each member with an explicit
 * value. Gender starts at 0 for unknown and account types run from 0 to 15. Report mode picks
 * between 1 and 2, and task types run from 1 to 6.
 */
using UnityEngine;
using anysdk;


public enum DCGender
{
	DC_UNKNOWN = 0,
	DC_MALE = 1,
	DC_FEMALE = 2,
}

public enum DCAccountType
{
	DC_Anonymous = 0,
	DC_Registered = 1,
	DC_SianWeibo = 2,
	DC_QQ = 3,
	DC_TencentWeibo = 4,
	DC_ND91 = 5,
	DC_Type1 = 6,
	DC_Type2 = 7,
	DC_Type3 = 8,
	DC_Type4 = 9,
	DC_Type5 = 10,
	DC_Type6 = 11,
	DC_Type7 = 12,
	DC_Type8 = 13,
	DC_Type9 = 14,
	DC_Type10 = 15,
}

public enum DCReportMode
{
	DC_DEFAULT         = 1,          // 默认上报方式
	DC_AFTER_LOGIN     = 2,          // 游戏登陆后发送
}

public enum DCTaskType
{
	DC_GuideLine       = 1,           // // 新手入门-省略创角
	DC_MainLine        = 2,           // // 主线任务
	DC_BranchLine      = 3,           // // 支线任务
	DC_Daily           = 4,           // // 日常任务-公会
	DC_Activity        = 5,           // // 活动
	DC_Other           = 6,           // // 其他2
}
