/*
 * Serializable user record; userName has a default display value until it is assigned.
 */
using UnityEngine;
/// <summary>
/// 用户类
/// </summary>
[System.Serializable]
public class ObbetiaUser 
{
	public int accountType;
	public string userId;
	public string cell;
	public string headUrl;
	public string city;
	public string studentNo;
	public string userName="智书用户";
}
