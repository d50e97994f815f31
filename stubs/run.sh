# Stand-in for the portal's network: runs CMD... against ElviniaServer (the portal server stand-in)
# served as https://secure.portal.example and https://qa.portal.example on 127.0.0.1:443.
#
# Usage: bash stubs/run.sh CMD [ARGS...]
#   In a private mount namespace it maps both host names to 127.0.0.1 (a bind-mounted /etc/hosts),
#   makes a self-signed certificate for them once (stubs/.cert/), builds and starts ElviniaServer
#   with it, runs CMD, stops the server and exits with CMD's exit code.
#   CMD sees SSL_CERT_FILE and CURL_CA_BUNDLE = the system CAs plus that certificate,
#   ELVINIA_CA = the certificate alone, ELVINIA_LOG = the server's log (stubs/.server.log).
#   The server's log goes to stubs/.server.log; its standard error (the two-factor codes it
#   "sends") goes there and to this script's standard error too.
#   ELVINIA_MOBILEX=off (and the other ELVINIA_* settings) pass through to the server.
set -euo pipefail

if [ $# -eq 0 ]; then
    echo "usage: bash stubs/run.sh CMD [ARGS...]" >&2
    exit 2
fi

STUBS="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"

# Enter a private mount namespace first, so the hosts file change is seen by CMD only.
if [ "${ELVINIA_RUN_NS:-}" != "1" ]; then
    export ELVINIA_RUN_NS=1
    exec unshare -m --propagation private bash "$STUBS/run.sh" "$@"
fi
unset ELVINIA_RUN_NS

SERVER="$STUBS/ElviniaServer"
CERT_DIR="$STUBS/.cert"
CERT="$CERT_DIR/portal.crt"
KEY="$CERT_DIR/portal.key"
BUNDLE="$CERT_DIR/bundle.pem"
LOG="$STUBS/.server.log"
NAMES=(secure.portal.example qa.portal.example)

WORK="$(mktemp -d)"
SERVER_PID=""
cleanup()
{
    if [ -n "$SERVER_PID" ] && kill -0 "$SERVER_PID" 2>/dev/null; then
        kill "$SERVER_PID" 2>/dev/null || true
        wait "$SERVER_PID" 2>/dev/null || true
    fi
    rm -rf "$WORK"
}
trap cleanup EXIT

# Host names: the machine's own lines, less any old mapping of the portal names, plus ours.
{
    grep -v -e 'portal\.example' /etc/hosts || true
    echo "127.0.0.1 localhost"
    echo "::1 localhost ip6-localhost ip6-loopback"
    echo "127.0.0.1 ${NAMES[*]}"
} > "$WORK/hosts"
mount --bind "$WORK/hosts" /etc/hosts

# The certificate, made once; the bundle adds it to the system CAs so other HTTPS still verifies.
if [ ! -s "$CERT" ] || [ ! -s "$KEY" ]; then
    mkdir -p "$CERT_DIR"
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 \
        -keyout "$KEY" -out "$CERT" -subj "/CN=${NAMES[0]}" \
        -addext "subjectAltName=DNS:${NAMES[0]},DNS:${NAMES[1]},IP:127.0.0.1" \
        -addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
        -addext "extendedKeyUsage=serverAuth" 2>/dev/null
    chmod 600 "$KEY"
fi
SYSTEM_CAS=/etc/ssl/certs/ca-certificates.crt
{ [ -r "$SYSTEM_CAS" ] && cat "$SYSTEM_CAS"; cat "$CERT"; } > "$BUNDLE"

# Build the server, then run a copy of its output, so a rebuild by CMD cannot change the running files.
if ! dotnet build "$SERVER/ElviniaServer.csproj" -nologo -v q -c Debug > "$WORK/build.log" 2>&1; then
    cat "$WORK/build.log" >&2
    echo "run.sh: ElviniaServer did not build" >&2
    exit 1
fi
cp -r "$SERVER/bin/Debug/net10.0" "$WORK/server"

: > "$LOG"
ASPNETCORE_URLS="https://127.0.0.1:443" ELVINIA_CERT="$CERT" ELVINIA_KEY="$KEY" \
    dotnet "$WORK/server/ElviniaServer.dll" < /dev/null >> "$LOG" 2> >(tee -a "$LOG" >&2) &
SERVER_PID=$!

# Wait until the server answers over HTTPS by its name (any HTTP status will do).
for _ in $(seq 1 120); do
    if ! kill -0 "$SERVER_PID" 2>/dev/null; then
        echo "run.sh: ElviniaServer stopped; its log:" >&2
        cat "$LOG" >&2
        exit 1
    fi
    status="$(curl -s -o /dev/null -w '%{http_code}' --cacert "$CERT" "https://${NAMES[0]}/" || true)"
    if [ -n "$status" ] && [ "$status" != "000" ]; then
        break
    fi
    sleep 0.5
done
if [ "${status:-000}" = "000" ]; then
    echo "run.sh: ElviniaServer did not answer on https://${NAMES[0]}/" >&2
    exit 1
fi

set +e
SSL_CERT_FILE="$BUNDLE" CURL_CA_BUNDLE="$BUNDLE" ELVINIA_CA="$CERT" ELVINIA_LOG="$LOG" "$@"
rc=$?
set -e
exit $rc
