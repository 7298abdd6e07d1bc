namespace PribeVo.Core
{
    /// <summary>
    /// The helm command named on the command line and run for each release; 'template' when none is.
    /// </summary>
    public enum HelmCommand
    {
        Template,
        Install
    }
}
