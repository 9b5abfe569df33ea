/*
 * Pairs a login result with the error message shown for it.
 */
using System;
using UnityEngine;

[Serializable] 
public class LoginErrorData
{
	public LoginResult m_loginResult;
	public LocalizationText m_errorMessage;
}
