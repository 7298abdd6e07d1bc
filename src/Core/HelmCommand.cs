namespace PribeVo.Core
{
    /// <summary>
    /// The helm command named on the command line; every release is rendered with 'helm template'.
    /// </summary>
    public enum HelmCommand
    {
        Install,
        Template
    }
}
