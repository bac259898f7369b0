using System.Security.Cryptography;
using UnityEngine;


/// <summary>
/// API mode.
/// </summary>
public enum APIMode {
    /// <summary>
    /// Server modes are stored by explicit numbers, so existing values must keep their numbers when
    /// modes are added or reordered.
    /// </summary>
    Sandbox = 0,
    Dev = 1,
    Alpha = 2,
    Beta = 3,
    Live = 4
}


/// <summary>
/// Callback for when a string response is received.
/// </summary>
public delegate void StringCallback(string response);

/// <summary>
/// Callback for when an array of strings response is received.
/// </summary>
public delegate void StringArrayCallback(string[] response);

/// <summary>
/// Callback for when a double response is received.
/// </summary>
public delegate void DoubleCallback(double response);

/// <summary>
/// Callback for when an integer response is received.
/// </summary>
public delegate void IntegerCallback(int response);

/// <summary>
/// Callback for when an array of integers response is received.
/// </summary>
public delegate void IntegerArrayCallback(int[] response);

/// <summary>
/// Callback for when success/failure is indicated.
/// </summary>
public delegate void BoolCallback(bool success);

/// <summary>
/// Callback for when a response is received.
/// </summary>
public delegate void JSONCallback(JSONObject data);

/// <summary>
/// Callback for when a single user response is received.
/// </summary>
public delegate void UserCallback(FOGUser user);

/// <summary>
/// Callback for when a list of game scores is received.
/// </summary>
public delegate void ScoresCallback(FOGScore[] scores);

/// <summary>
/// Callback for when a texture is received.
/// </summary>
public delegate void TextureCallback(Texture2D texture);
