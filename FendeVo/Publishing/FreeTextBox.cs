namespace FendeVo.Publishing
{
}
