CREATE TABLE Serwery (
    NazwaSerwera nvarchar(128) NOT NULL PRIMARY KEY,
    SciezkaAplikacji nvarchar(260) NOT NULL
);

CREATE TABLE KomunikatyUzytkownikow (
    UserName nvarchar(128) NOT NULL PRIMARY KEY,
    Tresc nvarchar(4000) NOT NULL,
    BlokujStartAplikacji bit NOT NULL
);
