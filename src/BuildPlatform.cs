/*
 * Names five build platforms as an enum, from WebPlayer through WP8 in declaration order.
 */
using UnityEngine;
using System.Security.Cryptography;
using Quaterex.ProjectM;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

public enum BuildPlatform
{
	WebPlayer,
	Standalones,
	iPhone,
	Android,
	WP8,
}
