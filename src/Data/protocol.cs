/// <summary>
/// Numeric codes: Error lists result values and Protocol numbers request kinds, grouped in blocks
/// of hundreds.
/// </summary>
public enum Error
{
    RuntimeException = -1,
    None = 0,
    success = 200,
    notFound = 404,
    unknown = 500,
    errordata = 501,
    crypto = 800,
    nodata = 900,
    nogold = 901
}

public enum Protocol
{
    Test = 000,
    AddUser = 001,
    Downlode = 100,
    Login = 101,
    EquipChange = 200,
    DeckChange = 201,
    NicknameChange = 202
}
