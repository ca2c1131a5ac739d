# SQL Server stand-in: speaks only the TDS that SqlLogic's SqlClient calls need and runs each statement on a SQLite file.
# Start: python3 stubs/serwer_sql.py [port] <sqlite file>   (port 1433 when none is given; listens on 127.0.0.1 only)
import socketserver, sqlite3, struct, sys

SORTOWANIE = bytes([9, 4, 0xD0, 0, 0x34])


def b_varchar(tekst):
    return bytes([len(tekst)]) + tekst.encode('utf-16-le')


def token(kod, tresc):
    return bytes([kod]) + struct.pack('<H', len(tresc)) + tresc


def done(status=0, liczba=0):
    return b'\xfd' + struct.pack('<HHQ', status, 0, liczba)


PRELOGIN = struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 0xFF) + bytes([15, 0, 0, 0, 0, 0, 2])
LOGIN = (token(0xE3, b'\x04' + b_varchar('4096') + b_varchar('4096'))
         + token(0xE3, b'\x07\x05' + SORTOWANIE + b'\x00')
         + token(0xAD, b'\x01' + struct.pack('>I', 0x74000004) + b_varchar('stub') + bytes(4)) + done())


def odczytaj_rpc(dane):
    """Zapytanie i parametry wywołania sp_executesql."""
    p = struct.unpack_from('<I', dane)[0] + 6
    wartosci = []
    while p < len(dane):
        nazwa = dane[p + 1:p + 1 + 2 * dane[p]].decode('utf-16-le')
        p += 2 + 2 * dane[p]
        typ, p = dane[p], p + 1
        if typ == 0xE7:
            dlugosc, p = struct.unpack_from('<H', dane, p + 7)[0], p + 9
            wartosc = None if dlugosc == 0xFFFF else dane[p:p + dlugosc].decode('utf-16-le')
            p += 0 if wartosc is None else dlugosc
        elif typ == 0x26:
            dlugosc, p = dane[p + 1], p + 2
            wartosc = int.from_bytes(dane[p:p + dlugosc], 'little', signed=True) if dlugosc else None
            p += dlugosc
        else:
            raise sqlite3.NotSupportedError('typ parametru 0x%02X' % typ)
        wartosci.append((nazwa, wartosc))
    return wartosci[0][1], {nazwa[1:]: wartosc for nazwa, wartosc in wartosci[2:]}


def wynik(kursor):
    """COLMETADATA, wiersze i DONE dla wyniku zapytania."""
    if kursor.description is None:
        return done(0x10, max(kursor.rowcount, 0))
    wiersze = kursor.fetchall()
    liczbowe = [bool(wiersze) and isinstance(wiersze[0][i], int) for i in range(len(kursor.description))]
    odpowiedz = b'\x81' + struct.pack('<H', len(liczbowe))
    for kolumna, liczbowa in zip(kursor.description, liczbowe):
        typ = b'\x26\x08' if liczbowa else b'\xe7' + struct.pack('<H', 8000) + SORTOWANIE
        odpowiedz += struct.pack('<IH', 0, 1) + typ + b_varchar(kolumna[0])
    for wiersz in wiersze:
        odpowiedz += b'\xd1'
        for wartosc, liczbowa in zip(wiersz, liczbowe):
            if wartosc is None:
                odpowiedz += b'\x00' if liczbowa else b'\xff\xff'
            elif liczbowa:
                odpowiedz += b'\x08' + struct.pack('<q', wartosc)
            else:
                tekst = str(wartosc).encode('utf-16-le')
                odpowiedz += struct.pack('<H', len(tekst)) + tekst
    return odpowiedz + done(0x10, len(wiersze))


class Polaczenie(socketserver.BaseRequestHandler):
    def czytaj(self, ile):
        dane = b''
        while len(dane) < ile:
            czesc = self.request.recv(ile - len(dane))
            if not czesc:
                raise EOFError
            dane += czesc
        return dane

    def handle(self):
        baza = sqlite3.connect(sys.argv[-1])
        try:
            while True:
                dane, status = b'', 0
                while not status & 1:
                    typ, status, dlugosc = struct.unpack('>BBH', self.czytaj(8)[:4])
                    dane += self.czytaj(dlugosc - 8)
                self.wyslij(self.odpowiedz(baza, typ, dane))
        except EOFError:
            baza.close()

    def odpowiedz(self, baza, typ, dane):
        if typ == 0x12:
            return PRELOGIN
        if typ == 0x10:
            return LOGIN
        try:
            if typ == 0x01:
                zapytanie, parametry = dane[struct.unpack_from('<I', dane)[0]:].decode('utf-16-le'), {}
            else:
                zapytanie, parametry = odczytaj_rpc(dane)
            odpowiedz = wynik(baza.execute(zapytanie, parametry))
            baza.commit()
            return odpowiedz
        except sqlite3.Error as blad:
            tresc = str(blad)
            return token(0xAA, struct.pack('<iBBH', 50000, 1, 16, len(tresc)) + tresc.encode('utf-16-le')
                         + b_varchar('stub') + b_varchar('') + struct.pack('<i', 1)) + done(2)

    def wyslij(self, dane):
        for numer, poczatek in enumerate(range(0, len(dane), 4088)):
            czesc = dane[poczatek:poczatek + 4088]
            koniec = int(poczatek + 4088 >= len(dane))
            self.request.sendall(struct.pack('>BBHHBB', 4, koniec, len(czesc) + 8, 0, numer + 1, 0) + czesc)


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 2 else 1433
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer(('127.0.0.1', port), Polaczenie).serve_forever()
