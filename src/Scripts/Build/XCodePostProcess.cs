/// <summary>
/// Holds shared static strings for certificate ids, the project name and an automatic config value,
/// all null until assigned.
/// </summary>
public static class XCodePostProcess
{
  public static string certificationId;
  public static string projectName;
  public static string debug_certificationId;
  public static string release_certificationId;
  public static string automatic_config;
}
