"""Runs the built program under Mono as a user would; pytest itself runs under xvfb-run."""
import os, pathlib, pwd, shutil, socket, sqlite3, subprocess, sys, time
import pytest

KORZEN = pathlib.Path(__file__).resolve().parent.parent
EXE = KORZEN / 'src/bin/Debug/net48/WAPROStart.exe'
UZYTKOWNIK = pwd.getpwuid(os.getuid()).pw_name


@pytest.fixture
def start(tmp_path):
    procesy = []

    def uruchom(*argumenty, serwer='SERWER1', sql='localhost', srodowisko={}):
        shutil.copy(EXE, tmp_path)
        config = pathlib.Path(f'{EXE}.config').read_text()
        config = config.replace('"SERWER1"', f'"{serwer}"').replace('"localhost"', f'"{sql}"')
        pathlib.Path(f'{tmp_path / EXE.name}.config').write_text(config)
        env = dict(os.environ, MONO_IOMAP='all', MONO_EVENTLOG_TYPE=f'local:{tmp_path}/log', **srodowisko)
        procesy.append(subprocess.Popen(['mono', tmp_path / EXE.name, *argumenty], env=env))
        return procesy[-1]
    yield uruchom
    for proces in procesy:
        proces.kill()
        proces.wait()


@pytest.fixture
def baza(tmp_path):
    """Baza SQLite z Baza.sql za stand-inem SQL Servera; zwraca połączenie i NazwaSerweraSql."""
    polaczenie = sqlite3.connect(tmp_path / 'baza.db', isolation_level=None)
    polaczenie.executescript((KORZEN / 'src/Baza.sql').read_text())
    with socket.socket() as gniazdo:
        gniazdo.bind(('127.0.0.1', 0))
        port = gniazdo.getsockname()[1]
    serwer = subprocess.Popen([sys.executable, KORZEN / 'stubs/serwer_sql.py', str(port), tmp_path / 'baza.db'])
    while socket.socket().connect_ex(('127.0.0.1', port)):
        time.sleep(0.1)
    yield polaczenie, f'127.0.0.1,{port}'
    serwer.kill()
    serwer.wait()


def modul(folder):
    folder.mkdir(parents=True)
    shutil.copy(KORZEN / 'stubs/modul.sh', folder / f'{folder.name}.exe')
    return folder / 'uruchomiono'


def okno(nazwa):
    wynik = subprocess.run(['xdotool', 'search', '--sync', '--name', f'^{nazwa}$'], capture_output=True, text=True, timeout=60)
    return wynik.stdout.split()[0]


def dziennik(tmp_path):
    return ''.join(plik.read_text() for plik in (tmp_path / 'log').rglob('*.log'))


def test_bez_argumentow_otwiera_okno_glowne(start):
    start()
    okno('WAPRO START')


@pytest.mark.parametrize('serwer,sql', [('', 'localhost'), ('SERWER1', '')])
def test_pusta_nazwa_serwera_zapisuje_zdarzenie_i_otwiera_okno_glowne(start, tmp_path, serwer, sql):
    start('WO', 'mag', serwer=serwer, sql=sql)
    okno('WAPRO START')
    assert 'Nazwa serwera w pliku konfiguracyjnym XML jest pusta' in dziennik(tmp_path)


def test_wo_mag_uruchamia_modul_w_jego_folderze(start, baza, tmp_path):
    polaczenie, sql = baza
    polaczenie.execute('INSERT INTO Serwery VALUES (?, ?)', ('SERWER1', f'{tmp_path}/app\\'))
    znacznik = modul(tmp_path / 'app/Mag')
    assert start('WO', 'mag', sql=sql).wait(60) == 0
    assert znacznik.read_text().strip() == str(tmp_path / 'app/Mag')


def test_wo_jpk_uruchamia_modul_z_common_files(start, baza, tmp_path):
    znacznik = modul(tmp_path / 'cf/WAPRO/Jpk')
    assert start('WO', 'jpk', sql=baza[1], srodowisko={'CommonProgramFiles(x86)': str(tmp_path / 'cf')}).wait(60) == 0
    assert znacznik.exists()


@pytest.mark.parametrize('blokuj', [0, 1])
def test_komunikat_uzytkownika(start, baza, tmp_path, blokuj):
    polaczenie, sql = baza
    polaczenie.execute('INSERT INTO Serwery VALUES (?, ?)', ('SERWER1', str(tmp_path)))
    polaczenie.execute('INSERT INTO KomunikatyUzytkownikow VALUES (?, ?, ?)', (UZYTKOWNIK, 'Przerwa', blokuj))
    znacznik = modul(tmp_path / 'Mag')
    proces = start('WO', 'mag', sql=sql)
    subprocess.run(['xdotool', 'key', '--window', okno('Komunikat'), 'Return'], check=True)
    assert proces.wait(60) == 0
    assert znacznik.exists() != blokuj
    zdarzenie = f'Aplikacja zatrzymana ze względu na blokujący komunikat dla użytkownika:\n{UZYTKOWNIK}'
    assert (zdarzenie in dziennik(tmp_path)) == blokuj


@pytest.mark.parametrize('folder', ['{}\\', '\\\\SERWER\\app\\'])
def test_brak_pliku_modulu_zapisuje_zdarzenie_i_otwiera_okno_glowne(start, baza, tmp_path, folder):
    polaczenie, sql = baza
    polaczenie.execute('INSERT INTO Serwery VALUES (?, ?)', ('SERWER1', folder.format(tmp_path)))
    start('WO', 'mag', sql=sql)
    okno('WAPRO START')
    assert f'Podana ścieżka pliku nie istnieje:\n{folder.format(tmp_path)}Mag\\Mag.exe' in dziennik(tmp_path)
