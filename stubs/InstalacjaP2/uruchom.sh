#!/bin/bash
# Stand-in run of the program's start (README, "Starting the program"): lays the stand-in installation
# into FOLDER (instaluj.sh), starts the stand-in update service PUBPKT (stubs/UslugiPUB) on a free port of
# 127.0.0.1 over a repository with a newer dictionary and one new component, its metryka signed by a
# test PKI made here, runs P2Start.exe with the given arguments under Mono and shows what the start left.
# FOLDER/Dom is the run's home: Mono keeps the registry and the trusted root there.
# Without a display it runs itself under xvfb-run, where xdotool answers the question
# "Czy chcesz ją teraz pobrać?" with its default button (Yes), as the user would.
# Usage: uruchom.sh [/forceupdate | /startonlyservice]      (FOLDER: $P2START_FOLDER, default /tmp/P2Start)
set -e
tu="$(cd "$(dirname "$0")" && pwd)"
repo="$(cd "$tu/../.." && pwd)"
if [ -z "$DISPLAY" ]; then
  command -v xdotool >/dev/null || { echo "brak xdotool (apt-get install xdotool): bez ekranu nikt nie odpowie na pytanie" >&2; exit 2; }
  P2START_XVFB=1 exec xvfb-run -a "$0" "$@"
fi
cel="${P2START_FOLDER:-/tmp/P2Start}"
rm -rf "$cel"; mkdir -p "$cel/Dom" "$cel/Tmp" "$cel/PKI" "$cel/Repozytorium/A1/P" "$cel/Repozytorium/WRFSL/S"
cel="$(cd "$cel" && pwd)"
export HOME="$cel/Dom" XDG_CONFIG_HOME="$cel/Dom/.config" TMPDIR="$cel/Tmp" MONO_IOMAP=all

# test PKI: a root that Mono trusts (the store folder Trust of this home) and the metryka's signer
cd "$cel/PKI"
openssl req -x509 -newkey rsa:2048 -nodes -keyout root.key -out root.pem -days 30 -subj "/CN=P2Start Test Root" \
  -addext "basicConstraints=critical,CA:true" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
openssl req -newkey rsa:2048 -nodes -keyout pubpkt.key -out pubpkt.csr -subj "/CN=P2Start Test PUBPKT" 2>/dev/null
printf 'basicConstraints=CA:false\nkeyUsage=critical,digitalSignature,nonRepudiation\n' > pubpkt.ext
openssl x509 -req -in pubpkt.csr -CA root.pem -CAkey root.key -CAcreateserial -days 30 -extfile pubpkt.ext -out pubpkt.pem 2>/dev/null
openssl pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -in pubpkt.pem -inkey pubpkt.key \
  -certfile root.pem -out pubpkt.p12 -passout pass:1234
mkdir -p "$XDG_CONFIG_HOME/.mono/certs/Trust"
openssl x509 -in root.pem -outform DER -out "$XDG_CONFIG_HOME/.mono/certs/Trust/root.cer"
cd "$cel"

# the service's repository: <aplikacja>/<typ>/<plik>
echo "A1 10.01.002: nowy komponent pobrany przez aktualizację." > "$cel/Repozytorium/A1/P/nowosci.txt"

mono "$repo/stubs/UslugiPUB/bin/Debug/net48/UslugiPUB.exe" PUBPKT 0 "$cel/Repozytorium" "$cel/PKI/pubpkt.p12" 1234 > "$cel/usluga.log" 2>&1 &
usluga=$!
trap 'kill $usluga 2>/dev/null || true' EXIT
for i in $(seq 1 100); do grep -q '^PUBPKT: ' "$cel/usluga.log" && break; sleep 0.2; done
pubpkt="$(sed -n 's/^PUBPKT: //p' "$cel/usluga.log")"
[ -n "$pubpkt" ] || { cat "$cel/usluga.log"; exit 1; }

"$tu/instaluj.sh" "$cel" "$pubpkt"
# the newer dictionary: the same addresses, another file
sed 's|<slownik>|<slownik><!-- wersja 2 -->|' "$cel/Slowniki/slU_EWDIPP.xml" > "$cel/Repozytorium/WRFSL/S/slU_EWDIPP.xml"

if [ -n "$P2START_XVFB" ]; then
  ( while sleep 0.5; do
      w="$(xdotool search --onlyvisible --name '^Aktualizacja$' 2>/dev/null | head -1)"
      [ -n "$w" ] && { timeout 5 xdotool windowfocus --sync "$w" key Return 2>/dev/null || true; }
    done ) &
  odpowiedz=$!
fi
echo "mono $cel/Program/P2Start.exe $*"
set +e
mono "$cel/Program/P2Start.exe" "$@" > "$cel/P2Start.log" 2>&1
kod=$?
set -e
[ -n "$odpowiedz" ] && kill $odpowiedz
sleep 1

echo "P2Start.exe zakończony: $kod (dziennik: $cel/P2Start.log)"
echo "pobrane przez NUpdater ($TMPDIR/A1AKT):"; ls "$TMPDIR/A1AKT" 2>/dev/null | grep -v '^pp_.*\.log$' | sed 's/^/  /'
[ -f "$cel/Program/SYVAFEN.AKTUALIZUJ.PP.exe.dset" ] && echo "plik roboczy usługi aktualizacji: $cel/Program/SYVAFEN.AKTUALIZUJ.PP.exe.dset"
rejestr="$HOME/.mono/registry/CurrentUser/software/syvafen poland sa/produkty/a1/parametry/values.xml"
echo "rejestr A1\\Parametry ($rejestr):"
tr -d '\n' < "$rejestr" | sed 's|<value name="\([^"]*\)" *type="string"/*>\([^<]*\)\(</value>\)*|\n  \1 = \2|g; s|</*values>||g'; echo
[ -f "$cel/Dane/uzal.xml" ] && echo "uzal.xml: $cel/Dane/uzal.xml"
grep -q UnixServiceController "$cel/P2Start.log" && echo "przekazanie plików usłudze aktualizacji: tylko pod Windows (Mono nie ma menedżera usług)"
echo "p2.exe:"; if [ -f "$cel/Program/p2.log" ]; then sed 's/^/  /' "$cel/Program/p2.log"; else echo "  nie uruchomiony"; fi
exit $kod
