namespace BasicControls
{
}
