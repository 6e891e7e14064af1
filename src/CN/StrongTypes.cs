namespace GALRENO.CentralServices.CN
{
}
