namespace Welbetor.LS.ICM.Model
{
}
