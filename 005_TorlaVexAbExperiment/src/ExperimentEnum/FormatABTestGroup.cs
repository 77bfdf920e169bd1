/*
 * Named groups a user can be assigned to in the format experiment.
 */
namespace TorlaVex.AbExperiment.ExperimentEnum
{
    public enum FormatABTestGroup
    {
        FreeA,
        FreeB,
    }
}
