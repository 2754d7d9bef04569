// Datos del set-up de Rewired del proyecto (lo que su editor genera): ids de jugadores y de acciones.
namespace RewiredConsts
{
	// Tipo de los ids de jugador de Rewired (ver [PlayerIdProperty] en InputRewiredPad).
	public static class RewiredPlayer
	{
	}
}

public static class InputActions
{
	public const int Pausa = 0;
	public const int Aceptar = 1;
	public const int Jump = 2;
	public const int Attack = 3;
	public const int Block = 4;
	public const int Dash = 5;
	public const int Camuflar = 6;
	public const int Start = 7;
	public const int Volver = 8;
	public const int Taunt = 9;
	public const int Config = 10;
	public const int ALTPausa = 11;
	public const int ALTAceptar = 12;
	public const int ALTJump = 13;
	public const int ALTAttack = 14;
	public const int ALTBlock = 15;
	public const int ALTDash = 16;
	public const int ALTCamuflar = 17;
	public const int ALTVolver = 18;
	public const int Run = 19;
	public const int Vertical = 20;
}
