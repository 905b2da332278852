using UnityEngine;

public partial class Util
{
  /// <summary>
  /// Parses "x,y,z" with dot decimals on any device, also with parentheses or quotes as
  /// Vector3.ToString writes it. On failure result is Vector3.zero.
  /// </summary>
  static public bool ConvertToVector3(string param, out Vector3 result)
  {
    result = Vector3.zero;
    if (string.IsNullOrEmpty(param))
    {
      return false;
    }

    string[] nums = param.Replace("\"", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
    float x, y, z;
    if (nums.Length != 3 || !float.TryParse(nums[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x) || !float.TryParse(nums[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y) || !float.TryParse(nums[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out z))
    {
      return false;
    }
    result = new Vector3(x, y, z);
    return true;
  }
}
