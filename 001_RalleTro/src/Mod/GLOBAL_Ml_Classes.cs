namespace RalleTro.Mod {
}
