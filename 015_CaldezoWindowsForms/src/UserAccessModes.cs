/*
 * Integer-backed access levels that a user can hold.
 */
using System.Runtime;

namespace Caldezo.Windows.Forms {
  public enum UserAccessModes: int {
    /// <summary>
    /// Zero, so default-initialized values read as unknown.
    /// </summary>
    UnknownAccess  = 0,
    SuperAccess    = 1,
    NormalAccess   = 2,
  };
} /*namespace*/
