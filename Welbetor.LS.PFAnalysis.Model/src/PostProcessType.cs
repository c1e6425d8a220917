namespace Welbetor.LS.PFAnalysis.Model
{
}
