namespace Galrotro.Data
{
}
