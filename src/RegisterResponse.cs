/*
 * Reply carrying only a platformId string, used by register and log requests.
 */
using System;

[Serializable]
public class RegisterResponse
{
    public string platformId;
}
